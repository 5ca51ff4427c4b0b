/*
 * Defines the main window contract: write-only Enabled flags let a presenter switch menu and
 * toolbar commands on and off, and matching events report when the user picks them. It also shows
 * messages, changes the cursor and lists server notifications. MainViewShown marks when the window
 * is up, and Quit carries a CheckEventArgs<bool> shared by the view and its handler.
 */
using TelsaDex.Model;
using TelsaDex.ViewModel;
using System.Collections.Generic;
using System;

namespace TelsaDex.ViewInterface
{
    public interface IMainView : IView
    {
        /// <summary>
        /// 设置导入选项
        /// </summary>
        bool ImportEnabled { set; }

        bool ExportEnabled { set; }

        /// <summary>
        /// 设置搜索选项
        /// </summary>
        bool SearchEnabled { set; }

        /// <summary>
        /// 设置当前类别,P-工作模板，H-横向模板，C-纵向模板
        /// </summary>
        PrototypeCategory PrototypeCategory { set; }

        /// <summary>
        /// One Enabled flag per prototype category, lining up with the SelectP, SelectH and SelectC
        /// events.
        /// </summary>
        bool Prototype_P_Enabled { set; }

        bool Prototype_H_Enabled { set; }

        bool Prototype_C_Enabled { set; }

        /// <summary>
        /// 设置标尺
        /// </summary>
        bool RulerSettingEnabled { set; }

        /// <summary>
        /// 设置显示轮廓
        /// </summary>
        bool OutlineEnabled { set; } 

        /// <summary>
        /// 设置图片反转
        /// </summary>
        bool ImageResverseEnabled { set; }

        /// <summary>
        /// 设置图片还原
        /// </summary>
        bool ImageRestoreEnabled { set; }

        /// <summary>
        /// 设置打印
        /// </summary>
        bool PrintEnabled { set; }

        /// <summary>
        /// 设置保存
        /// </summary>
        bool SaveEnabled { set; }

        /// <summary>
        /// 设置资料对比
        /// </summary>
        bool DataComparisonEnabled { set; }

        /// <summary>
        /// 设置 修改保存名称
        /// </summary>
        bool EditProjectNameEnabled { set; }


        /// <summary>
        /// Commands from here on are plain EventHandler events with no data of their own.
        /// </summary>
        event EventHandler ImportIamge;

        event EventHandler SearchPatient;

        event EventHandler SelectP;

        event EventHandler SelectH;

        event EventHandler SelectC;

        event EventHandler SetRuler;

        event EventHandler SetOutline;

        event EventHandler CustCompareData;

        event EventHandler EditResultData;

        event EventHandler PrintCephResult;

        event EventHandler SaveCephResult;

        /// <summary>
        /// 代表着关闭消息，e.Obj:True-表示无项目未保存
        /// </summary>
        event EventHandler<CheckEventArgs<bool>> Quit;

        /// <summary>
        /// Settings and help commands, each raised with plain EventArgs.
        /// </summary>
        event EventHandler Register;

        event EventHandler EditClinicInfo;

        event EventHandler EditCephPointsInfo;

        event EventHandler EditOtherInfo;

        event EventHandler About;

        event EventHandler ContactUs;

        event EventHandler ExportIamge;

        event EventHandler MainViewShown;


        /// <summary>
        /// Returns the user's choice as a MessageResult from the given buttons, icon and default
        /// button.
        /// </summary>
        MessageResult ShowMessage(string msg, string caption, MessageButtons btn, MessageIcon icon, MessageDefaultButton def);

        /// <summary>
        /// Takes a CursorEventArgs that describes the cursor to switch to.
        /// </summary>
        void ChangeCursor(CursorEventArgs type);

        /// <summary>
        /// Accepts any enumerable of server notices to display.
        /// </summary>
        void ShowServerNotifications(IEnumerable<IServerNotify> notifications);
    }
}
