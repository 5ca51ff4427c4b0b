/*
 * Adds no members beyond a constructor that passes the print view and controller unchanged to
 * PrintCephPresenter.
 */
using TelsaDex.Model;
using TelsaDex.ViewInterface;

namespace TelsaDex.View.Presenter
{
    public class PrintFusionPresenter : PrintCephPresenter
    {
        public PrintFusionPresenter(IPrintView view, ViewModel.IPrintController controller) : base(view, controller)
        {
        }
    }
}
