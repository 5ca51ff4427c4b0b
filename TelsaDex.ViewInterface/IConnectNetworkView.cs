/*
 * Defines a view that opens a splash form placed against a given owner screen area and closes it
 * again with a separate call.
 */
using System.Drawing;

namespace TelsaDex.ViewInterface
{
    public interface IConnectNetworkView : IView
    {
        void ShowSplashForm(Rectangle ownerScreenArea);

        void CloseSplashForm();
    }
}
