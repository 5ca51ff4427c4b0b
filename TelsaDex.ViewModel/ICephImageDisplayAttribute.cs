/*
 * Gives a view of the canvas display settings: brightness, contrast, scale, flip and size are
 * read-only. Flags for showing landmark points and outlines can be switched, and the selected
 * landmark and outline point can be set.
 */
using TelsaDex.Model;
using System;
using System.Drawing;

namespace TelsaDex.ViewModel
{
    public interface ICephImageDisplayAttribute
    {
        //描述canvas控件的属性
        Int32 CurBrightness { get; }
        Int32 CurConstrast { get; }
        Double CurScale { get; }
        Boolean IsHorizontalFlip { get; }
        Size CanvasSize { get; }
        //是否显示点
        Boolean IsDisplayCephPoint { get; set; }
        //是否显示轮廓边缘
        Boolean IsDisplayOutline { get; set; }
        Boolean IsDisplayOutlinePoint { get; set; }
        //当前选中的标志点
        ICephPoint CurSelectedPoint { get; set; }
        //当前选中的轮廓点
        IAssistPoint CurSelectedProfilePoint { get; set; }


    }
}
