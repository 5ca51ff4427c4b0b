/*
 * Defines the image toolbar: brightness, contrast and scale each have a value plus min, max,
 * scale, tick frequency and enabled setters, and a change event. Point and outline toggles,
 * delete, flip, restore, undo and redo each pair an Enabled setter with an event, so a presenter
 * can switch a command on and react when it fires.
 */
using System;

namespace TelsaDex.ViewInterface
{
    public interface IImageOperAreaView : IView
    {
        #region 属性设计
        /// <summary>
        /// Readable so the handler of ChangeImageBrightness can fetch the new value; contrast and
        /// scale follow the same pattern.
        /// </summary>
        int ImageBrightness { get; set; }

        /// <summary>
        /// With ImageBrightnessMax this bounds the value the control can take.
        /// </summary>
        int ImageBrightnessMin { set; }

        int ImageBrightnessMax { set; }

        int ImageBrightnessScale { set; }

        int ImageBrightnessTickFrequency { set; }

        bool ImageBrightnessEnabled { set; }

        int ImageContrast { get; set; }

        int ImageContrastMax { set; }

        int ImageContrastMin { set; }

        int ImageContrastScale { set; }

        int ImageContrastTickFrequency { set; }

        bool ImageContrastEnabled { set; }

        int ImageScale { get; set; }

        int ImageScaleMax { set; }

        int ImageScaleMin { set; }

        int ImageScaleScale { set; }

        int ImageScaleTickFrequency { set; }

        bool ImageScaleEnabled { set; }

        /// <summary>
        /// A get-set flag, unlike the write-only toggles below, so its current state can be read
        /// back.
        /// </summary>
        bool IsAddOrMovePoint { get; set; }

        bool AddPointEnabled { set; }

        bool MovePointEnabled { set; }

        bool IsHideOrDisplayPoint { set; }

        bool IsHideOrDisplayOutline { set; }

        bool IsHideOrDisplayOutlinePoint { set; }

        bool OutlinePointEnabled { set; }

        /// <summary>
        /// 隐藏/显示 定标点
        /// </summary>
        bool HideDisplayEnabled { set; }

        bool DelPointEnabled { set; }

        bool FlippedImageEnabled { set; }

        bool RestoreIamgeEnabled { set; }

        /// <summary>
        /// Undo and redo are enabled separately from their UndoPoint and RedoPoint events.
        /// </summary>
        bool UndoEnabled { set; }

        bool RedoEnabled { set; }
        #endregion

        #region 事件设计
        /// <summary>
        /// Each change event carries only plain EventArgs; handlers read the matching get property
        /// for the value.
        /// </summary>
        event System.EventHandler ChangeImageBrightness;

        event System.EventHandler ChangeImageContrast;

        event System.EventHandler ChangeImageScale;

        event EventHandler FlippedImage;

        event System.EventHandler RestoreIamge;

        event System.EventHandler DeletePoint;

        event System.EventHandler UndoPoint;

        event System.EventHandler RedoPoint;

        /// <summary>
        /// 选择/隐藏 定标点
        /// </summary>
        event System.EventHandler ChangePointDisplayState;

        event System.EventHandler ChangeOutlinePointDisplayState;

        event System.EventHandler ChangePointOpState;

        #endregion
    }
}
