/*
 * Passes a whole MainViewState rather than an EventArgs subclass.
 */
namespace TelsaDex.ViewModel
{
    public delegate void StateChangedHandler(object sender, MainViewState e);
}
