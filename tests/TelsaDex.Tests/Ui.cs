using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;

namespace TelsaDex.Tests
{
    /// <summary>
    /// One thread with a message loop for every window of the tests (under Xvfb); dialogs that open
    /// there are answered the way a user answers them. The tests run one at a time
    /// (xunit.runner.json): a Run from another test would land in an open dialog's loop and drop
    /// the answers armed for it, and the dialog would wait forever.
    /// </summary>
    internal static class Ui
    {
        private static readonly Control loop = StartLoop();
        private static readonly List<Timer> answers = new List<Timer>();
        private static Exception failure;

        /// <summary>
        /// Without the Windows Forms synchronization context, as the program's Main sets it.
        /// </summary>
        private static Control StartLoop()
        {
            Control control = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                WindowsFormsSynchronizationContext.AutoInstall = false;
                control = new Control();
                control.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.Wait();
            return control;
        }

        /// <summary>
        /// Runs the action on the window thread; answers it armed and did not use are dropped.
        /// </summary>
        public static void Run(Action action)
        {
            Exception error = null;
            loop.Invoke((Action)(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    error = e;
                }
                answers.ForEach(r => r.Dispose());
                answers.Clear();
                error = failure ?? error;
                failure = null;
            }));
            if (error != null)
            {
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public static T Get<T>(Func<T> function)
        {
            T result = default(T);
            Run(() => result = function());
            return result;
        }

        /// <summary>
        /// Answers the next shown window that the test picks (call inside Run, before the action
        /// that opens it).
        /// </summary>
        public static void Answer(Func<Form, bool> pick, Action<Form> answer)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && pick(f));
                if (form != null)
                {
                    timer.Stop();
                    try
                    {
                        answer(form);
                    }
                    catch (Exception error)
                    {
                        // The test fails with it once the window it could not answer is closed.
                        failure = failure ?? error;
                        form.Close();
                    }
                }
            };
            answers.Add(timer);
            timer.Start();
        }

        public static void Answer<T>(Action<T> answer) where T : Form
        {
            Answer(f => f is T, f => answer((T)f));
        }

        /// <summary>
        /// Types the file's path into the next file dialog and takes it.
        /// </summary>
        public static void AnswerFile(string path)
        {
            Answer(f => f.GetType().Name == "DialogForm", f =>
            {
                f.Controls.OfType<ComboBox>().First(r => r.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)f.AcceptButton).PerformClick();
            });
        }

        /// <summary>
        /// Closes the next message box whose text holds the given words with the given button; its
        /// text goes to the list.
        /// </summary>
        public static void AnswerMessage(DialogResult button, string containing = "", List<string> texts = null)
        {
            Answer(f => f.GetType().Name == "MessageBoxForm" && MessageText(f).Contains(containing), f =>
            {
                texts?.Add(MessageText(f));
                f.DialogResult = button;
            });
        }

        private static string MessageText(Form form)
        {
            var field = form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            return field?.GetValue(form) as string ?? string.Empty;
        }
    }
}
