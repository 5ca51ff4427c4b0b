using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using CyreTro;
using TelsaDex.App;
using TelsaDex.BLL;
using TelsaDex.BLL.Authorization;
using TelsaDex.Model;
using TelsaDex.View.WinForm;
using TelsaDex.View.WinForm.Controls;

namespace TelsaDex.Tests
{
    /// <summary>
    /// Helpers for the help and purchase dialogs.
    /// </summary>
    internal partial class MainWindow
    {
        /// <summary>
        /// The licence as the server answers it at the start (MainViewShown: this machine registered,
        /// then its licence queried). Used in StandInServer.InValidatorDomain, against a stand-in the
        /// test started; the start itself also asks the upgrade service on its fixed port.
        /// </summary>
        public void LicenceFromServer()
        {
            Ui.Run(() =>
            {
                Validator.Instance.Register(TelsaDexApp.MachineId);
                SetLicence(Validator.Instance.QueryAuthorizationInfo(TelsaDexApp.MachineId));
            });
        }

        public void SetLicence(AuthorizationResult licence)
        {
            Ui.Run(() =>
            {
                typeof(Context).GetField("authResult", Private).SetValue(Context, licence);
                var switchAppState = (EventHandler<AppState>)typeof(Context).GetField("SwitchAppState", Private).GetValue(Context);
                switchAppState(Context, Context.AppState);
            });
        }

        /// <summary>
        /// Every text a window shows in its controls, one a line.
        /// </summary>
        public static string Texts(Control window)
        {
            return string.Join("\n", FindAll<Control>(window).Select(r => r.Text));
        }

        public static T Named<T>(Control window, string text) where T : Control
        {
            return FindAll<T>(window).Single(r => r.Text.StartsWith(text));
        }

        /// <summary>
        /// The texts the feedback list draws: titles, questions and replies, top to bottom.
        /// </summary>
        public static List<string> Listed(FeedbackForm form)
        {
            var items = (IEnumerable)typeof(FeedbackPanel).GetField("items", Private).GetValue(Find<FeedbackPanel>(form));
            return items?.Cast<object>().Select(r => (string)r.GetType().GetProperty("Text").GetValue(r)).ToList() ?? new List<string>();
        }
    }
}
