/*
 * Drives the help and purchase features in two ways. HelpAndPurchaseJobTests opens the main
 * window's menus inside the StandInServer fixture's domain, answers each dialog, and checks the
 * dialog texts, the Validator's replies and the server's XML data file, found through the domain's
 * DataFile setting. PurchaseRuleTests calls Context, PurchaseForm and TradePayForm directly in the
 * test's own domain. In every test, a Ui.Answer or Ui.AnswerMessage handler is set up before the
 * call that opens the dialog, which the handler then reads and closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using CyreTro;
using TelsaDex.App;
using TelsaDex.BLL;
using TelsaDex.BLL.Authorization;
using TelsaDex.View.WinForm;
using TelsaDex.ViewInterface;
using Xunit;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The help and purchase jobs against a stand-in server of their own: each runs in the
    /// stand-in's domain (its Validator talks to that server), on that domain's own main window.
    /// </summary>
    [Collection("Database")]
    public class HelpAndPurchaseJobTests : IClassFixture<StandInServer>
    {
        /// <summary>
        /// One fixture per class: the same server and data file serve every test here, so feedback
        /// and trades from earlier tests remain.
        /// </summary>
        private readonly StandInServer server;

        /// <summary>
        /// xUnit builds the class for each test, so the server is started again if a test stopped
        /// it. The licence in that domain's main window is also fetched from the server before the
        /// test body runs.
        /// </summary>
        public HelpAndPurchaseJobTests(StandInServer server)
        {
            this.server = server;
            server.EnsureRunning();
            server.InValidatorDomain(() => MainWindow.Get().LicenceFromServer());
        }

        [Fact]
        public void AboutShowsThisMachineAndTheRefusedLicence()
        {
            server.InValidatorDomain(() =>
            {
                string shown = null;
                MainWindow.Get().Menu("关于", () => Ui.Answer<AboutForm>(form =>
                {
                    shown = MainWindow.Texts(form);
                    ((Button)form.AcceptButton).PerformClick();
                }));
                // The text must show this machine's id, the unregistered status and zero remaining
                // uses.
                Assert.Contains(TelsaDexApp.MachineId, shown);
                Assert.Contains("未注册", shown);
                Assert.Contains("可用 0 次", shown);
            });
        }

        [Fact]
        public void ContactUsCountsTheUnreadRepliesUntilTheFeedbackShowsThem()
        {
            server.InValidatorDomain(() =>
            {
                // The question is sent through the Validator, then a reply is written straight
                // into the server's data file under that entry, so the server reports one unread
                // reply.
                Validator.Instance.Feedback(TelsaDexApp.MachineId, "打印的报告缺少结论", "");
                string dataFile = (string)AppDomain.CurrentDomain.GetData("DataFile");
                XDocument data = XDocument.Load(dataFile);
                data.Descendants("FeedbackEntry").Single(r => (string)r.Element("FeedbackContent") == "打印的报告缺少结论")
                    .Add(new XElement("ReplyContent", "结论在设置中打开。"));
                data.Save(dataFile);

                string before = null, after = null;
                List<string> listed = null;
                // Both handlers are set before the menu opens the dialogs. The contact dialog is
                // read, its feedback button is pressed, it is read again and then closed, and the
                // feedback dialog lists the entries with the reply.
                MainWindow.Get().Menu("联系我们", () =>
                {
                    Ui.Answer<ContactUsForm>(form =>
                    {
                        before = MainWindow.Texts(form);
                        MainWindow.Named<Button>(form, "意见反馈").PerformClick();
                        after = MainWindow.Texts(form);
                        form.CancelButton.PerformClick();
                    });
                    Ui.Answer<FeedbackForm>(form =>
                    {
                        listed = MainWindow.Listed(form);
                        form.CancelButton.PerformClick();
                    });
                });
                Assert.Contains("0000-00000000", before);
                Assert.Contains("http://www.cephvendor.example", before);
                Assert.Contains("示例市示例区示例路1号", before);
                // The button label carries the unread count before the feedback list is opened;
                // afterwards neither the label nor the server counts it.
                Assert.Contains("意见反馈（1 条未读回复）", before);
                Assert.Contains("结论在设置中打开。", listed);
                Assert.DoesNotContain("未读", after);
                Assert.Equal(0, Validator.Instance.CountOfUnreadReply(TelsaDexApp.MachineId));
            });
        }

        [Fact]
        public void TwoQuestionsAreListedAndABlankOneIsIgnored()
        {
            server.InValidatorDomain(() =>
            {
                // The data file is shared by the class, so earlier feedback is counted first and
                // only the difference is checked.
                int sent = Validator.Instance.GetAllFeedback(TelsaDexApp.MachineId).Count;
                List<string> listed = null;
                MainWindow.Get().Menu("联系我们", () =>
                {
                    Ui.Answer<ContactUsForm>(form =>
                    {
                        MainWindow.Named<Button>(form, "意见反馈").PerformClick();
                        form.CancelButton.PerformClick();
                    });
                    Ui.Answer<FeedbackForm>(form =>
                    {
                        // The multiline box holds the question and the single-line one holds the
                        // contact.
                        TextBox question = MainWindow.FindAll<TextBox>(form).Single(r => r.Multiline);
                        MainWindow.FindAll<TextBox>(form).Single(r => !r.Multiline).Text = "13800000000";
                        // The text of two spaces is submitted like the others. The box is cleared
                        // after each submission, but only the two non-blank questions reach the
                        // server.
                        foreach (string text in new[] { "标尺能否设为 5 mm？", "  ", "对比能否导出？" })
                        {
                            question.Text = text;
                            MainWindow.Named<Button>(form, "提交").PerformClick();
                            Assert.Equal(string.Empty, question.Text);
                        }
                        listed = MainWindow.Listed(form);
                        form.CancelButton.PerformClick();
                    });
                });
                Assert.Single(listed, "标尺能否设为 5 mm？");
                Assert.Single(listed, "对比能否导出？");
                List<Feedback> all = Validator.Instance.GetAllFeedback(TelsaDexApp.MachineId);
                Assert.Equal(sent + 2, all.Count);
                // The newest entry carries the contact typed in the form.
                Assert.Equal("13800000000", all.Last().Contact);
            });
        }

        /// <summary>
        /// The stand-in never marks a trade paid: the payment dialog is closed by the user and the
        /// licence stays refused.
        /// </summary>
        [Fact]
        public void APurchaseShowsTheTradesQRCodeAndLeavesTheLicenceRefused()
        {
            server.InValidatorDomain(() =>
            {
                string number = null, shown = null, qrText = null, about = null;
                bool qrDrawn = false;
                MainWindow window = MainWindow.Get();
                window.Menu("购买", () =>
                {
                    Ui.Answer<PurchaseForm>(form =>
                    {
                        // Picks the 500-use type and WeChat Pay, then confirms; the payment dialog
                        // that follows is read and cancelled, as no payment ever arrives.
                        MainWindow.Named<RadioButton>(form, "500 次分析").PerformClick();
                        MainWindow.Named<RadioButton>(form, "微信支付").PerformClick();
                        ((Button)form.AcceptButton).PerformClick();
                    });
                    Ui.Answer<TradePayForm>(form =>
                    {
                        number = form.Number;
                        qrText = form.QRCode;
                        qrDrawn = MainWindow.Find<PictureBox>(form).Image != null;
                        shown = MainWindow.Texts(form);
                        form.CancelButton.PerformClick();
                    });
                });
                Assert.Contains("500 次分析", shown);
                Assert.Contains("¥2000.00", shown);
                Assert.Contains("请用微信扫码支付", shown);
                Assert.True(qrDrawn);
                // The trade is found in the server's data file by the number the dialog shows; its
                // type, platform and QR text must match the choices and the dialog.
                XElement trade = XDocument.Load((string)AppDomain.CurrentDomain.GetData("DataFile")).Descendants("Trade")
                    .Single(r => (string)r.Element("OutTradeNumber") == number);
                Assert.Equal("T500", (string)trade.Element("TradeTypeId"));
                Assert.Equal("WxPay", (string)trade.Element("Platform"));
                Assert.Equal((string)trade.Element("QrCode"), qrText);

                // After the cancelled payment, the about dialog still shows the licence as
                // unregistered.
                window.Menu("关于", () => Ui.Answer<AboutForm>(form =>
                {
                    about = MainWindow.Texts(form);
                    ((Button)form.AcceptButton).PerformClick();
                }));
                Assert.Contains("未注册", about);
            });
        }

        [Fact]
        public void WithoutTheServerAPurchaseTellsOfTheNetwork()
        {
            // The server is stopped before the domain runs, and finally restarts it so that the
            // class fixture serves later tests.
            server.Stop();
            try
            {
                server.InValidatorDomain(() =>
                {
                    var messages = new List<string>();
                    // The purchase menu must raise exactly one message box, answered with OK, and
                    // must open no purchase dialog.
                    MainWindow.Get().Menu("购买", () => Ui.AnswerMessage(DialogResult.OK, "", messages));
                    Assert.Contains("当前网络状况异常", Assert.Single(messages));
                    Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), r => r is PurchaseForm);
                });
            }
            finally
            {
                server.EnsureRunning();
            }
        }
    }

    /// <summary>
    /// The rules the purchase rests on: what counts as paid, when the program must restart, one
    /// trade type chosen, and the payment dialog closed from the poller's thread.
    /// </summary>
    [Collection("Database")]
    public class PurchaseRuleTests
    {
        /// <summary>
        /// The main window of the test's own domain, not the fixture's.
        /// </summary>
        private readonly MainWindow window = MainWindow.Get();

        /// <summary>
        /// A licence for this machine with only its status and counts set; both message texts are
        /// empty strings.
        /// </summary>
        private static AuthorizationResult Licence(AuthorizationStatus status, int total = 0, int used = 0)
        {
            return new AuthorizationResult { MachineId = TelsaDexApp.MachineId, Status = status, TotalCount = total, UsageCount = used, PromptMessage = "", UsageMessage = "" };
        }

        [Fact]
        public void APaymentShowsAsAnotherStatusOrAnotherTotalCount()
        {
            // Starting from Trial with 10 uses, 3 of them used: using 4 more does not count as
            // paid, while a new status or a total raised to 110 does.
            AuthorizationResult before = Licence(AuthorizationStatus.Trial, 10, 3);
            Assert.False(Context.PaySuccess(before, Licence(AuthorizationStatus.Trial, 10, 7)));
            Assert.True(Context.PaySuccess(before, Licence(AuthorizationStatus.AuthValidation, 10, 3)));
            Assert.True(Context.PaySuccess(before, Licence(AuthorizationStatus.Trial, 110, 3)));
        }

        /// <summary>Only a licence that was used up or over becoming valid asks for a restart.</summary>
        [Theory]
        [InlineData(AuthorizationStatus.TrialExpired, AuthorizationStatus.AuthValidation, true)]
        [InlineData(AuthorizationStatus.AuthExpired, AuthorizationStatus.AuthValidation, true)]
        [InlineData(AuthorizationStatus.Unregistered, AuthorizationStatus.AuthValidation, false)]
        [InlineData(AuthorizationStatus.Trial, AuthorizationStatus.AuthValidation, false)]
        [InlineData(AuthorizationStatus.TrialExpired, AuthorizationStatus.Trial, false)]
        public void APaymentAsksForARestartOnlyWhenItMakesAnExpiredLicenceValid(AuthorizationStatus before, AuthorizationStatus after, bool restart)
        {
            // The window's licence is set to the earlier status, then the non-public
            // PromptPayResult is called through reflection with the new status and 100 uses. The
            // single message box it raises is answered with OK and its text is kept.
            window.SetLicence(Licence(before));
            var messages = new List<string>();
            Ui.Run(() =>
            {
                Ui.AnswerMessage(DialogResult.OK, "缴费成功", messages);
                typeof(Context).GetMethod("PromptPayResult", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(window.Context, new object[] { Licence(after, 100) });
            });
            // Only the two rows going from an expired status to AuthValidation expect the restart
            // request; Unregistered or Trial to valid, and expired to Trial, do not.
            Assert.Equal(restart, Assert.Single(messages).Contains("请重新启动系统"));
        }

        [Fact]
        public void OneTradeTypeIsChosenAtATime()
        {
            // T1 starts selected; the final assertions show the form writes the choice back into
            // these objects.
            var types = new List<TradeTypeInfo>
            {
                new TradeTypeInfo { Id = "T1", Title = "10 次", Amount = 50, Selected = true },
                new TradeTypeInfo { Id = "T2", Title = "100 次", Amount = 400 },
                new TradeTypeInfo { Id = "T3", Title = "1000 次", Amount = 3000 }
            };
            bool aliPay = true, okEnabled = false;
            Ui.Run(() =>
            {
                // The form is shown through the view interface, whose ShowDialog returns a
                // CephDialogResult; the handler runs once the form is open.
                IPurchaseView view = new PurchaseForm { TradeTypeInfos = types };
                Ui.Answer<PurchaseForm>(form =>
                {
                    Assert.True(MainWindow.Named<RadioButton>(form, "10 次").Checked);
                    Assert.True(form.AliPay);
                    // Clicking 1000 and then 100 must leave only T2 selected, and WeChat Pay turns
                    // AliPay, which starts true, to false.
                    MainWindow.Named<RadioButton>(form, "1000 次").PerformClick();
                    MainWindow.Named<RadioButton>(form, "100 次").PerformClick();
                    MainWindow.Named<RadioButton>(form, "微信支付").PerformClick();
                    ((Button)form.AcceptButton).PerformClick();
                });
                Assert.Equal(CephDialogResult.OK, view.ShowDialog());
                aliPay = view.AliPay;

                // A form with no trade types keeps its OK button disabled; it is never shown, so
                // it is disposed here.
                var none = new PurchaseForm { TradeTypeInfos = new List<TradeTypeInfo>() };
                okEnabled = ((Button)none.AcceptButton).Enabled;
                none.Dispose();
            });
            Assert.Equal("T2", types.Single(r => r.Selected).Id);
            Assert.False(aliPay);
            Assert.False(okEnabled);
        }

        [Fact]
        public void APaymentSeenByThePollerClosesThePaymentDialogWithOK()
        {
            TradePayForm pay = null;
            bool openWhileUnpaid = false;
            CephDialogResult result = CephDialogResult.None;
            Ui.Run(() =>
            {
                pay = new TradePayForm { Number = "TD1", QRCode = "telsadexserver:trade/TD1", Amount = 500 };
                Ui.Answer<TradePayForm>(form =>
                {
                    // CloseIfNeeded is called from another thread, as the poller would call it.
                    // DoEvents lets the dialog handle any call posted to its thread before the
                    // check, so false must leave the dialog open and true must close it with OK.
                    OnOtherThread(() => form.CloseIfNeeded(false));
                    Application.DoEvents();
                    openWhileUnpaid = form.DialogResult == DialogResult.None;
                    OnOtherThread(() => form.CloseIfNeeded(true));
                });
                // ShowDialog blocks until the handler's second call closes the dialog.
                result = ((ITradePayView)pay).ShowDialog();
                pay.Dispose();
            });
            Assert.True(openWhileUnpaid);
            Assert.Equal(CephDialogResult.OK, result);
            // The poller's last report may come after the dialog is gone.
            OnOtherThread(() => pay.CloseIfNeeded(true));
        }

        /// <summary>
        /// Runs the action on a new thread and waits for it to finish. An exception on that thread
        /// would not reach the test, so it is caught and asserted null here.
        /// </summary>
        private static void OnOtherThread(Action action)
        {
            Exception error = null;
            var thread = new Thread(() =>
            {
                try { action(); }
                catch (Exception e) { error = e; }
            });
            thread.Start();
            thread.Join();
            Assert.Null(error);
        }
    }
}
