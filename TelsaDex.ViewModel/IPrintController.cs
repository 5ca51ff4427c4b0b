/*
 * Prints results and supplies a preview image, with flags for showing outlines and for whether
 * that option is enabled and visible.
 */
using System;

namespace TelsaDex.ViewModel
{
    public interface IPrintController
    {

        void PrintResult();

        Boolean IsShowOutline { get; set; }

        Boolean ShowOutlineEnable { get; set; }

        Boolean ShowOutlineVisible { get; set; }

        System.Drawing.Image GetPreviewImage();

        void Initialize(); 
    }
}
