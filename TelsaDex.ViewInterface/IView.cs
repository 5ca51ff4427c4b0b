/*
 * Base contract for every view here: show modeless or modal, optionally over an owner, close,
 * report its screen area, and take a delegate through Invoke.
 */
using System.Drawing;

namespace TelsaDex.ViewInterface
{
    public interface IView
    {
        Rectangle ScreenRectangle { get; }

        void Show();

        /// <summary>
        /// Modal forms return a CephDialogResult rather than a platform-specific result.
        /// </summary>
        CephDialogResult ShowDialog();

        CephDialogResult ShowDialog(IView owner);

        void Close();

        void Show(IView owner);

        /// <summary>
        /// The delegate's outcome comes back typed as object.
        /// </summary>
        object Invoke(System.Delegate method);
    }
}
