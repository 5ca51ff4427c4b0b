using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CyreTro;
using Microsoft.Practices.Unity;
using TelsaDex.App;
using TelsaDex.BLL;
using TelsaDex.DAL_SQLite;
using TelsaDex.Model;
using TelsaDex.Model.FSM;
using TelsaDex.View.Presenter;
using TelsaDex.View.WinForm;
using TelsaDex.ViewModel;
using TelsaDex.ViewModelImpl.Controler.Main;

namespace TelsaDex.Tests
{
    /// <summary>
    /// The program's main window as Main starts it, on a database made from the shipped script, for
    /// the tests of the jobs done in it. One per test run, like the program's.
    /// </summary>
    internal partial class MainWindow
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        public static readonly IUnityContainer Container = TelsaDexApp.GetMainContainer();
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "telsadex-window-" + Guid.NewGuid().ToString("N"));
        private static MainWindow instance;

        public MainPresenter Presenter { get; private set; }
        public MainForm Form { get; private set; }
        public MainController Controller { get; private set; }
        public Context Context { get; private set; }

        /// <summary>
        /// The window (hidden: showing it would start its talk with the server), with its database
        /// folder as the current one.
        /// </summary>
        public static MainWindow Get()
        {
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            if (instance == null)
            {
                Directory.CreateDirectory(Folder);
                DatabaseCreator.CreateIfMissing();
                Ui.Run(() =>
                {
                    var window = new MainWindow();
                    window.Presenter = Container.Resolve<MainPresenter>();
                    window.Presenter.Initialize();
                    window.Form = Container.Resolve<MainForm>();
                    window.Form.PerformLayout();
                    window.Controller = (MainController)Container.Resolve<IMainController>();
                    window.Context = Container.Resolve<Context>();
                    instance = window;
                });
            }
            return instance;
        }

        /// <summary>
        /// The licence as the server's acceptance sets it (MainViewShown, then UpdateAvailable).
        /// </summary>
        public void AcceptLicence()
        {
            SetLicence(AuthorizationStatus.Trial);
        }

        public void SetLicence(AuthorizationStatus status)
        {
            Ui.Run(() =>
            {
                typeof(Context).GetField("authResult", Private).SetValue(Context,
                    new AuthorizationResult { MachineId = TelsaDexApp.MachineId, Status = status, PromptMessage = string.Empty, UsageMessage = string.Empty });
                var switchAppState = (EventHandler<AppState>)typeof(Context).GetField("SwitchAppState", Private).GetValue(Context);
                switchAppState(Context, Context.AppState);
            });
        }

        /// <summary>
        /// Clicks the main menu's item of that text; arm answers the dialogs it opens.
        /// </summary>
        public void Menu(string text, Action arm = null)
        {
            Ui.Run(() =>
            {
                arm?.Invoke();
                Form.MainMenuStrip.Items.Cast<ToolStripMenuItem>().SelectMany(r => r.DropDownItems.Cast<ToolStripItem>())
                    .Single(r => r.Text == text).PerformClick();
            });
        }

        /// <summary>
        /// Clicks the button of a pane that has that text.
        /// </summary>
        public void Press(Control pane, string text, Action arm = null)
        {
            Ui.Run(() =>
            {
                arm?.Invoke();
                typeof(Control).GetMethod("OnClick", Private).Invoke(FindAll<ButtonBase>(pane).Single(r => r.Text == text), new object[] { EventArgs.Empty });
            });
        }

        /// <summary>
        /// Moves a slider of the image tools (0 brightness, 1 contrast, 2 zoom) as the user does.
        /// </summary>
        public void Slide(int slider, int value)
        {
            Ui.Run(() =>
            {
                TrackBar bar = FindAll<TrackBar>(Form.ImageOperArea).ElementAt(slider);
                bar.Value = value;
                typeof(TrackBar).GetMethod("OnScroll", Private).Invoke(bar, new object[] { EventArgs.Empty });
            });
        }

        /// <summary>
        /// Imports the image through the menu and its file dialog, leaving the changes of the
        /// project before unsaved; the ruler dialog that opens by itself is answered with the length
        /// (null: cancelled). The first landmark is then not charged, as after the server accepted
        /// the use.
        /// </summary>
        public void Import(string imageFile, string rulerLength)
        {
            Menu("导入图像", () =>
            {
                Ui.AnswerFile(imageFile);
                Ui.AnswerMessage(DialogResult.No, SaveQuestion);
                AnswerRuler(rulerLength);
            });
            Ui.Run(() => typeof(Context).GetField("firstAddPoint", Private).SetValue(Context, false));
        }

        public const string SaveQuestion = "是否保存变更信息";

        public static void AnswerRuler(string rulerLength)
        {
            Ui.Answer<SetRulerForm>(form =>
            {
                if (rulerLength == null)
                {
                    form.CancelButton.PerformClick();
                    return;
                }
                form.RulerValue = rulerLength;
                ((Button)form.AcceptButton).PerformClick();
            });
        }

        /// <summary>
        /// A plain grey head X-ray stand-in, 800 by 600 pixels, with a white mark on its left only.
        /// </summary>
        public static string NewImage()
        {
            string file = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".png");
            using (var image = new Bitmap(800, 600))
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.DimGray);
                g.FillEllipse(Brushes.LightGray, 200, 100, 400, 400);
                g.FillRectangle(Brushes.White, 80, 280, 40, 40);
                image.Save(file, ImageFormat.Png);
            }
            return file;
        }

        public void Mouse(string what, Point location, MouseButtons button = MouseButtons.Left)
        {
            Ui.Run(() => typeof(Control).GetMethod("On" + what, Private).Invoke(Form.Canvas,
                new object[] { new MouseEventArgs(button, 1, location.X, location.Y, 0) }));
        }

        public void Click(Point location)
        {
            Mouse("MouseDown", location);
            Mouse("MouseUp", location);
        }

        public void Drag(Point from, Point to)
        {
            Mouse("MouseDown", from);
            Mouse("MouseMove", new Point((from.X + to.X) / 2, (from.Y + to.Y) / 2));
            Mouse("MouseMove", to);
            Mouse("MouseUp", to);
        }

        public void Key(System.Windows.Forms.Keys key)
        {
            Ui.Run(() => typeof(Control).GetMethod("OnKeyDown", Private).Invoke(Form.Canvas, new object[] { new KeyEventArgs(key) }));
        }

        /// <summary>
        /// Where a point of the image is on the canvas.
        /// </summary>
        public Point ToCanvas(Point imagePoint)
        {
            return Ui.Get(() => CephImageFactoryOf().RealToCanvas(imagePoint));
        }

        private ViewModelImpl.Controler.Main.CephImageFactory CephImageFactoryOf()
        {
            return ViewModelImpl.Controler.Main.CephImageFactory.GetFactoryInstance(Controller, Context.CurProject);
        }

        /// <summary>
        /// The rows of the result table as shown: item, norm, value, difference, mark.
        /// </summary>
        public List<string[]> ResultRows()
        {
            return Ui.Get(() => Find<DoubleBufferGrid>(Form.ResultArea).Rows.Cast<DataGridViewRow>()
                .Select(r => r.Cells.Cast<DataGridViewCell>().Select(c => c.Value as string).ToArray()).ToList());
        }

        public static T Find<T>(Control parent) where T : Control
        {
            return FindAll<T>(parent).First();
        }

        public static IEnumerable<T> FindAll<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().Concat(parent.Controls.Cast<Control>().SelectMany(FindAll<T>));
        }

        /// <summary>
        /// The landmark list and the one marked as the next.
        /// </summary>
        public Tuple<string[], string> Landmarks()
        {
            return Ui.Get(() =>
            {
                var list = Find<ListBox>(Form.SourcePointsArea);
                return Tuple.Create(list.Items.Cast<IPointMeta>().Select(r => r.Text).ToArray(), (list.SelectedItem as IPointMeta)?.Text);
            });
        }

        /// <summary>
        /// Places every landmark still to place, in the order the window asks for them, at the
        /// image points of the face (a right-facing head scaled into the 800 by 600 image).
        /// </summary>
        public List<string> PlaceAll(int count = 22)
        {
            var placed = new List<string>();
            string next;
            while (placed.Count < count && !string.IsNullOrEmpty(next = Landmarks().Item2))
            {
                Click(ToCanvas(Face[next]));
                placed.Add(next);
            }
            return placed;
        }

        public Point LocationOf(string landmark)
        {
            return Ui.Get(() => Point.Round(Context.CurProject.Points.Single(r => r.PointMeta.Text == landmark).Location.Value));
        }

        /// <summary>
        /// The colour of the canvas at a point.
        /// </summary>
        public Color Pixel(Point canvasPoint)
        {
            return Ui.Get(() => ((Bitmap)Form.Canvas.BackgroundImage).GetPixel(canvasPoint.X, canvasPoint.Y));
        }

        /// <summary>
        /// A new project of a new image with a 10 mm ruler from (700, 100) to (700, 200) of the
        /// image: 10 pixels a millimetre.
        /// </summary>
        public void NewProject()
        {
            Import(NewImage(), "10");
            Drag(ToCanvas(new Point(700, 100)), ToCanvas(new Point(700, 200)));
        }

        public static readonly Dictionary<string, Point> Face = new Dictionary<string, Point>
        {
            { "S", new Point(250, 200) }, { "N", new Point(500, 170) }, { "P", new Point(150, 250) }, { "Or", new Point(450, 240) },
            { "ANS", new Point(540, 280) }, { "PNS", new Point(300, 290) }, { "A", new Point(510, 300) }, { "UI", new Point(530, 370) },
            { "UIA", new Point(480, 290) }, { "LI", new Point(520, 365) }, { "LIA", new Point(470, 440) }, { "B", new Point(490, 425) },
            { "Po", new Point(500, 470) }, { "Gn", new Point(490, 495) }, { "Me", new Point(465, 505) }, { "T2", new Point(320, 465) },
            { "Go’", new Point(240, 425) }, { "Ar", new Point(215, 285) }, { "Sn", new Point(575, 300) }, { "Ls", new Point(590, 345) },
            { "Li", new Point(585, 400) }, { "Pg’", new Point(565, 480) }
        };
    }
}
