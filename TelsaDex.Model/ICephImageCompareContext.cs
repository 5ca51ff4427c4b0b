/*
 * Contract between an image-comparison view and the logic that blends two projects' images into a
 * result image. Every update event is a plain EventHandler with no data, so a listener gets the
 * new state only by reading the matching property, for example FirstProjectImage after
 * UpdateFstImage. The contrast and opacity properties have setters only, so a view can push slider
 * values in but cannot read them back through this interface. ShowMessage passes a
 * MessageEventArgs whose Result a handler can fill in.
 */
using System;
using System.Drawing;

namespace TelsaDex.Model
{
    public interface ICephImageCompareContext
    {
        // 刷新首图事件
        event EventHandler UpdateFstImage;

        // 刷新尾图事件
        event EventHandler UpdateSndImage;

        // 刷新结果图事件
        event EventHandler UpdateResultImgae;

        // 刷新控件状态事件
        event EventHandler UpdateControlState;

        // 刷新选图状态事件
        event EventHandler UpdateImagePickState;

        // 刷新提示文字事件
        event EventHandler UpdateReminderText;

        // 显示消息事件
        event ShowMessagetEventHandler ShowMessage;

        // 恢复图片
        void RestoreImage();

        // 首页已加载
        void ViewShown();

        // 打印
        void Print();

        // 是否显示X片
        bool ShowXRayImage { get; set; }
       
        // 是否显示定点
        bool ShowCephPoint { get; set; }
      
        // 是否显示定线
        bool ShowCephLine { get; set; }
        
        // 第一张图片的对比度
        int FirstImageContrast { set; }
       
        // 第二张图片的对比度
        int SecondImageContrast { set; }
       
        // 混合图的透明度
        int ImageOpacity { set; }
        
        // 选择首图状态
        bool PickFstImage { get; set; }
        
        // 选择尾图状态
        bool PickSndImage { get; set; }

        // 选择结果图状态
        bool PickResultImage { get; set; }
       
        // 提示文字
        string ReminderText { get; }
        
        // 首图
        Image FirstProjectImage { get; }
        
        // 尾图
        Image SecondProjectImage { get; }

        // 结果图
        Image ResultImage { get; }
    }
}
