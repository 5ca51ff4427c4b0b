using TelsaDex.Model;
using System.Drawing;

namespace TelsaDex.ViewInterface
{
    /// <summary>
    /// Shows before and after treatment images and their fusion; the Selected flags choose which
    /// one is active, and the Show flags toggle points, X-ray and outlines for all of them.
    /// </summary>
    public interface IImageFusionView : IView
    {
        #region 属性设计
        /// <summary>
        /// 备注栏
        /// </summary>
        string Memo { set; }


        /// <summary>
        /// 治疗前标定图片
        /// </summary>
        Image BeforeImage { set; }

        /// <summary>
        /// 治疗后标定图片
        /// </summary>
        Image AfterImage { set; }

        /// <summary>
        /// 融合图片
        /// </summary>
        Image FusionImage { set; }

        /// <summary>
        /// 是否选中治疗前图像
        /// </summary>
        bool BeforeImageSelected { set; }

        /// <summary>
        /// 是否选中治疗后图像
        /// </summary>
        bool AfterImageSelected { set; }

        /// <summary>
        /// 是否选中融合图像
        /// </summary>
        bool FusionImageSelected { set; }

        /// <summary>
        /// 是否显示标定点
        /// </summary>
        bool ShowPoints { get; set; }

        /// <summary>
        /// 是否显示X线片
        /// </summary>
        bool ShowXRay { get; set; }

        /// <summary>
        /// 是否显示轮廓
        /// </summary>
        bool ShowLines { get; set; }
        #endregion

        #region 事件设计
        /// <summary>
        /// 打印当前结果
        /// </summary>
        event System.EventHandler PrintResult;

        /// <summary>
        /// 选择治疗前图片
        /// </summary>
        event System.EventHandler SelectBeforeImage;

        /// <summary>
        /// 选择治疗后图片
        /// </summary>
        event System.EventHandler SelectAfterImage;

        /// <summary>
        /// 选择融合图片
        /// </summary>
        event System.EventHandler SelectFusionImage;

        /// <summary>
        /// 是否显示标定点
        /// </summary>
        event System.EventHandler ShowPointsEvent;

        /// <summary>
        /// 是否显示X线片
        /// </summary>
        event System.EventHandler ShowXRayEvent;

        /// <summary>
        /// 是否显示轮廓线
        /// </summary>
        event System.EventHandler ShowLinesEvent;

        /// <summary>
        /// 治疗前图像滚轮事件
        /// </summary>
        event System.EventHandler BeforeImageWheelEvent;

        /// <summary>
        /// 治疗后图像滚轮事件
        /// </summary>
        event System.EventHandler AfterImageWheelEvent;

        /// <summary>
        /// 融合图像滚轮事件
        /// </summary>
        event System.EventHandler FusionImageWheelEvent;

        /// <summary>
        /// 图像还原事件
        /// </summary>
        event System.EventHandler ImageRestoreEvent;

        /// <summary>
        /// 界面显示完成
        /// </summary>
        event System.EventHandler ViewShown;
        #endregion

        #region 方法设计
        /// <summary>
        /// Returns the chosen button so the presenter can react, for example when fusion or
        /// printing cannot proceed.
        /// </summary>
        MessageResult ShowMessage(string msg, string caption, MessageButtons btn, MessageIcon icon, MessageDefaultButton def);
        #endregion
    }
}
