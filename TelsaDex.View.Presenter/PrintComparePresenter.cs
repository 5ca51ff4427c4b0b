/*
 * Adds no behavior of its own: all print presenting comes from PrintCephPresenter, which receives
 * this view and controller.
 */
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.Presenter
{
   public class PrintComparePresenter : PrintCephPresenter
    {
        public PrintComparePresenter(IPrintView view, ViewModel.IPrintController controller) : base(view, controller)
        {
        }
    }
}
