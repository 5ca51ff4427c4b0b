/*
 * Binds a print view to its controller. Initialize copies the outline option's value, enablement
 * and visibility into the view, subscribes, and renders a first preview. Toggling the outline
 * writes the flag back and re-renders, and printing itself is left to the controller.
 */
using System;
using TelsaDex.Model;
using TelsaDex.ViewInterface;
using TelsaDex.ViewModel;

namespace TelsaDex.View.Presenter
{
    public class PrintCephPresenter
    {
        private IPrintView view;
        private IPrintController controller;

        public IView View { get { return view; } }

        public PrintCephPresenter(IPrintView view, IPrintController controller)
        {
            this.view = view;
            this.controller = controller;
        }

        public void Initialize()
        {
            this.view.IsShowOutline = this.controller.IsShowOutline;
            this.view.ShowOutlineEnable = this.controller.ShowOutlineEnable;
            this.view.ShowOutlineVisible = this.controller.ShowOutlineVisible;

            view.PrintResult += View_PrintResult;
            view.ShowOutlineStateChanged += View_ShowOutlineStateChanged;
            view.PreviewImage = controller.GetPreviewImage();
        }

        /// <summary>
        /// The flag is stored before GetPreviewImage is called, so the new preview reflects the
        /// toggled setting.
        /// </summary>
        private void View_ShowOutlineStateChanged(object sender, EventArgs e)
        {
            controller.IsShowOutline = this.view.IsShowOutline;
            view.PreviewImage = controller.GetPreviewImage();
        }

        private void View_PrintResult(object sender, EventArgs e)
        {
            controller.PrintResult();
        }
    }
}
