using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace TelsaDex.Tests
{
    /// <summary>
    /// Two saved projects of one patient, for comparing, overlaying and printing them.
    /// </summary>
    internal partial class MainWindow
    {
        /// <summary>
        /// A new patient with a first and a later second project, every landmark placed; in the
        /// second, B and the lower incisor lie further forward. The second stays open.
        /// </summary>
        public string SavePair(string first, string second)
        {
            NewProject();
            PlaceAll();
            string patient = SaveToNewPatient(first);
            NewProject();
            foreach (var landmark in Face.Keys.ToList())
            {
                bool forward = landmark == "B" || landmark == "LI" || landmark == "Po";
                Click(ToCanvas(forward ? new Point(Face[landmark].X + 25, Face[landmark].Y) : Face[landmark]));
            }
            Menu("保存", () => AnswerSave(second, "搜索病人", () => AnswerSearch(patient, string.Empty, patient)));
            return patient;
        }

        /// <summary>
        /// A marked image with a 10 mm ruler over rulerPixels downwards from (700, 100), and its S
        /// and N, saved to a new patient or to the patient given.
        /// </summary>
        public string SaveSAndN(string name, Point mark, int rulerPixels, Point s, Point n, string patient = null)
        {
            Import(MarkedImage(mark), "10");
            Drag(ToCanvas(new Point(700, 100)), ToCanvas(new Point(700, 100 + rulerPixels)));
            Click(ToCanvas(s));
            Click(ToCanvas(n));
            if (patient == null)
            {
                return SaveToNewPatient(name);
            }
            Menu("保存", () => AnswerSave(name, "搜索病人", () => AnswerSearch(patient, string.Empty, patient)));
            return patient;
        }

        /// <summary>
        /// Chooses the project to compare with in the patient pane.
        /// </summary>
        public void CompareWith(string name)
        {
            Ui.Run(() =>
            {
                var list = Find<System.Windows.Forms.ComboBox>(Form.PatientArea);
                list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(r => list.GetItemText(r).StartsWith(name + " "));
            });
        }

        /// <summary>
        /// A dark grey image with a white square at the point, for seeing where an image lands.
        /// </summary>
        public static string MarkedImage(Point mark)
        {
            string file = Path.Combine(Folder, Guid.NewGuid().ToString("N") + ".png");
            using (var image = new Bitmap(800, 600))
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Color.FromArgb(90, 90, 90));
                g.FillRectangle(Brushes.White, mark.X, mark.Y, 10, 10);
                image.Save(file, System.Drawing.Imaging.ImageFormat.Png);
            }
            return file;
        }

        /// <summary>
        /// Where the PDF printer puts the pages of the jobs that this user prints.
        /// </summary>
        public static readonly string PrintedFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "PDF");

        /// <summary>
        /// Waits for the PDF file that a print adds to the printer's folder.
        /// </summary>
        public static FileInfo WaitForPrinted(ICollection<string> before)
        {
            for (int i = 0; i < 120; i++)
            {
                var printed = Directory.Exists(PrintedFolder)
                    ? new DirectoryInfo(PrintedFolder).GetFiles("*.pdf").FirstOrDefault(r => !before.Contains(r.Name) && r.Length > 0)
                    : null;
                if (printed != null)
                {
                    Thread.Sleep(500);
                    return printed;
                }
                Thread.Sleep(500);
            }
            return null;
        }

        public static List<string> Printed()
        {
            return Directory.Exists(PrintedFolder) ? Directory.GetFiles(PrintedFolder).Select(Path.GetFileName).ToList() : new List<string>();
        }
    }
}
