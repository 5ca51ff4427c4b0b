/*
 * Prints a single landscape A4 cephalometric report page, or renders it to an image for preview,
 * from data in an IPrintContext. The constructor wires PrintDocument's BeginPrint to
 * PrinterSettings and PrintPage to Print. Initialize must then copy the Model into the clinic,
 * patient, doctor, result, dentition stage, conclusion and date fields before anything is printed.
 * Print stores the page Graphics in the shared field g and calls the virtual Draw steps in a fixed
 * order, each at hard-coded coordinates, so subclasses change the layout by overriding single
 * steps.
 */
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler
{
    public class PrintCephController : IDisposable, TelsaDex.ViewModel.IPrintController
    {

        /// <summary>
        /// Graphics of the page being printed. Print sets it before any Draw step runs and every
        /// Draw method reads it, so those methods only work while a PrintPage event is in progress.
        /// </summary>
        protected Graphics g;
        public IClinic Clinic { get; set; }
        public IPatient Patient { get; set; }
        public string Doctor { get; set; }
        public ICephResultDetail Result { get; set; }
        /// <summary>
        /// Passed by GetCephImge to the painter when the ceph image is built. Initialize resets it
        /// to false, so it must be set after Initialize to have any effect.
        /// </summary>
        public bool IsShowOutline { get; set; }

        public bool ShowOutlineEnable { get; set; }

        public bool ShowOutlineVisible { get; set; }

        /// <summary>
        /// Owned by this controller and released in Dispose; its two print events are hooked up in
        /// the constructor.
        /// </summary>
        protected PrintDocument printDoc = new PrintDocument();
        protected DentitionStage dentitionStage = DentitionStage.Permanent;
        protected string conclusion = string.Empty;
        /// <summary>
        /// Stays MinValue until Initialize copies the project creation date, and DrawDate prints
        /// whatever value it holds.
        /// </summary>
        protected DateTime date = DateTime.MinValue;

        public PrintCephController()
        {
            Clinic = null;
            Patient = null;
            Result = null;
            Doctor = string.Empty;
            printDoc.BeginPrint += new PrintEventHandler(PrintDoc_BeginPrint);
            printDoc.PrintPage += new PrintPageEventHandler(PrintDoc_PrintPage);
        }

        public TelsaDex.Model.IPrintContext Model { get; set; }

        /// <summary>
        /// Dereferences Model and Model.Project, so both must be set first. Call it before
        /// PrintResult or GetPreviewImage so the Draw steps have data.
        /// </summary>
        public void Initialize()
        {
            this.Clinic = this.Model.ClnicInfo;
            this.Patient = this.Model.PatientInfo;
            this.Doctor = this.Model.Author;
            this.Result = this.Model.ProjectResult;
            this.dentitionStage = this.Model.DentitionStage;
            conclusion = this.Model.Conclusion;
            date = this.Model.Project.CreateDate;
            InitOutlineState();
        }

        public void PrintResult()
        {
            this.printDoc.Print();
        }

        /// <summary>
        /// Swaps in a PagePreviewPrintController so Print renders to memory instead of a printer,
        /// then restores the previous controller. Because PrinterSettings checks IsPreview, the
        /// hard-margin shift is skipped in this path. PrintPage never sets HasMorePages, so a
        /// single page is produced and element 0 holds the whole report.
        /// </summary>
        public Image GetPreviewImage()
        {
            var oldPrintController = this.printDoc.PrintController;
            var printPreController = new PagePreviewPrintController();
            this.printDoc.PrintController = printPreController;
            this.printDoc.Print();
            this.printDoc.PrintController = oldPrintController;
            return printPreController.GetPreviewPageInfo()[0].Image;
        }

        protected virtual void InitOutlineState()
        {
            // The outline option is enabled only when the project has at least one profile; a null
            // list and an empty list both disable it.
            if (this.Model.Project.Profiles == null || this.Model.Project.Profiles.Count == 0)
            {
                ShowOutlineEnable = false;
            }
            else
            {
                ShowOutlineEnable = true;
            }
            IsShowOutline = false;
            ShowOutlineVisible = true;
        }

        public void Dispose()
        {
            printDoc.Dispose();
        }

        /// <summary>
        /// Runs on BeginPrint. A fresh PrintDocument is created only to check whether a default
        /// printer name exists; with none, the page settings are left as they were. Otherwise the
        /// first A4 size the printer reports is chosen, the page is set to landscape and every
        /// margin is set to 30.
        /// </summary>
        protected virtual void PrinterSettings(PrintDocument printDocument)
        {
            PrintDocument printer = new PrintDocument();
            if (string.IsNullOrEmpty(printer.PrinterSettings.PrinterName))
            {
                return;
            }
            printer = printDocument;
            foreach (PaperSize paperSize in printer.PrinterSettings.PaperSizes)
            {

                if (paperSize.Kind == PaperKind.A4)
                {

                    printer.DefaultPageSettings.PaperSize = paperSize;
                    break;
                }

            }
            printer.DefaultPageSettings.Landscape = true;

            printer.DefaultPageSettings.Margins.Left = 30;
            printer.DefaultPageSettings.Margins.Top = 30;
            printer.DefaultPageSettings.Margins.Right = 30;
            printer.DefaultPageSettings.Margins.Bottom = 30;
            // On a real printer the left and top margins shrink, and the right and bottom margins
            // grow, by the truncated hard margins. For example, a HardMarginX of 12.5 turns left
            // 30 into 18 and right 30 into 42. This changes the field printDoc, which is the same
            // document BeginPrint passes in.
            if (!printDoc.PrintController.IsPreview)
            {
                printDoc.DefaultPageSettings.Margins.Left -= (int)printDoc.DefaultPageSettings.HardMarginX;
                printDoc.DefaultPageSettings.Margins.Top -= (int)printDoc.DefaultPageSettings.HardMarginY;
                printDoc.DefaultPageSettings.Margins.Right += (int)printDoc.DefaultPageSettings.HardMarginX;
                printDoc.DefaultPageSettings.Margins.Bottom += (int)printDoc.DefaultPageSettings.HardMarginY;
            }
        }

        protected void Print(PrintPageEventArgs e)
        {
            // g must be assigned before the steps below run. A subclass that overrides a step with
            // an empty body simply leaves that part off the page.
            g = e.Graphics;
            DrawTitle();
            DrawPatientInfo();
            DrawDoctor();
            DrawDate();
            DrawTitleLine();
            DrawImage();
            DrawTable();
            DrawConclusion();
            DrawClinic();
        }

        protected virtual void DrawTitle()
        {
            using (Font font = new Font("SimSun", 18, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            {
                g.DrawString("星辰头影测量结果", font, brush, new PointF(440 + 30, 5));
            }
        }

        /// <summary>
        /// 绘制患者Info
        /// </summary>
        protected virtual void DrawPatientInfo()
        {
            if (this.Patient == null)
            {
                return;
            }
            using (Font font = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            {
                g.DrawString(MakePatientInfo(), font, brush, new PointF(50, 40));
            }
        }

        protected virtual void DrawDoctor()
        {
            using (Font font = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            using (var format = new StringFormat())
            {
                format.Alignment = StringAlignment.Far;

                // When Doctor is null or empty nothing is drawn, not even the label. The text is
                // right-aligned inside a 400-wide box that starts at x 500.
                if (!string.IsNullOrEmpty(this.Doctor))
                {
                    g.DrawString("作成者:" + this.Doctor, font, brush, new Rectangle(410 + 30 + 60, 40, 400, 20), format);
                }
            }
        }

        protected virtual void DrawDate()
        {
            using (Font font = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            {
                // The yyyyMMdd format gives eight digits with no separators.
                g.DrawString("作成日:" + this.date.ToString("yyyyMMdd"), font, brush, new PointF(900, 40));
            }
        }

        /// <summary>
        /// 绘制头顶线
        /// </summary>
        protected virtual void DrawTitleLine()
        {
            using (Pen pen = new Pen(Color.Black, 2))
            {
                g.DrawLine(pen, 40, 60, 40 + 1080, 60);
            }
        }

        protected virtual void DrawImage()
        {
            // GetCephImge returns a newly created bitmap, so it is disposed here once it has been
            // drawn.
            using (Image img = GetCephImge())
            {
                // Fits the image into a box 500 wide and 600 tall at (60, 70), keeping its aspect
                // ratio and centring it on the axis with spare room.
                g.DrawImage(img, CountImageLocation(60, 70, 600, 500, img.Height, img.Width));
            }
        }

        protected virtual void DrawTable()
        {
            // The table starts at (660, 70) and is 435 wide, with borders at offsets 0, 110, 240,
            // 310, 380 and 435 for the item, expected, measured, delta and mark columns.
            float x = 150 + 510;
            float y = 80 - 10;
            // Header height and row height; both are 23.
            float half = 23f;
            float full = 23f;
            using (Font font1 = new Font("SimSun", 12, FontStyle.Bold))
            using (Font font3 = new Font("SimSun", 10, FontStyle.Bold))
            using (Brush black = new SolidBrush(Color.Black))
            using (Brush lightGray = new SolidBrush(Color.LightGray))
            using (Pen pen = new Pen(Color.Black, 1))
            using (StringFormat stringFormat = new StringFormat())
                if (Result != null)
                {
                    // Without a Result nothing is drawn here, not even the header.
                    g.FillRectangle(lightGray, x, y, 435, full);

                    g.DrawLine(pen, x, y, x + 435, y);
                    g.DrawLine(pen, x, y, x, y + half);
                    g.DrawLine(pen, x + 110, y, x + 110, y + half);
                    g.DrawLine(pen, x + 240, y, x + 240, y + half);
                    g.DrawLine(pen, x + 310, y, x + 310, y + half);
                    g.DrawLine(pen, x + 380, y, x + 380, y + half);
                    g.DrawLine(pen, x + 435, y, x + 435, y + half);
                    g.DrawLine(pen, x, y + half, x + 435, y + half);

                    stringFormat.Alignment = StringAlignment.Near;
                    // The header appends the dentition stage description with a fixed substring
                    // removed by Replace.
                    g.DrawString("标准值（" + dentitionStage.GetDescription().Replace("牙", string.Empty) + ")", font1, black, new RectangleF(x + 120, y + 3, 110, half), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("测量值", font1, black, new RectangleF(x + 240, y + 3, 76, half), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("差值", font1, black, new RectangleF(x + 320, y + 3, 56, full), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("异常", font1, black, new RectangleF(x + 380, y + 3, 56, full), stringFormat);

                    y += half;
                    // Left border of the body, drawn once for all 25 rows.
                    g.DrawLine(pen, x, y, x, y + full * 25);

                    // Always 25 rows. Items past index 24 are not printed, and rows past
                    // Result.Items.Count are drawn empty, so the grid keeps the same size on every
                    // page.
                    for (int i = 0; i < 25; i++)
                    {
                        //Item
                        g.FillRectangle(lightGray, x + 1, y + full * i + 1, 110, full - 1);
                        stringFormat.Alignment = StringAlignment.Far;
                        string itemName = string.Empty;
                        if (i < Result.Items.Count)
                        {
                            itemName = Result.Items[i].ItemMeta.Text;
                        }
                        g.DrawString(itemName, font1, black, new RectangleF(x, y + full * i + 3, 100, full), stringFormat);

                        //Expected Value
                        g.DrawLine(pen, x + 110, y + full * i, x + 110, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string expectedValue = string.Empty;
                        if (i < Result.Items.Count)
                        {
                            // A missing expected value for the current dentition stage shows as a
                            // dash, while a row with no item stays blank.
                            if (Result.Items[i].ItemMeta.GetExpectedValue(dentitionStage) == null)
                            {
                                expectedValue = "-";
                            }
                            else
                            {
                                expectedValue = Result.Items[i].ItemMeta.GetExpectedValue(dentitionStage).ToStringWithoutUnit();
                            }
                        }
                        g.DrawString(expectedValue, font1, black, new RectangleF(x + 120, y + full * i + 3, 110, full), stringFormat);

                        //Actual Value
                        g.DrawLine(pen, x + 240, y + full * i, x + 240, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string actualValue = string.Empty;
                        if (i < Result.Items.Count)
                        {
                            if (Result.Items[i].ActualValue == null)
                            {
                                actualValue = "-";
                            }
                            else
                            {
                                actualValue = Result.Items[i].ActualValue.ToStringWithoutUnitAndU();
                            }
                        }
                        g.DrawString(actualValue, font1, black, new RectangleF(x + 240, y + full * i + 3, 60, full), stringFormat);

                        //Delta
                        g.DrawLine(pen, x + 310, y + full * i, x + 310, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string delta = string.Empty;

                        if (i < Result.Items.Count)
                        {
                            if (Result.Items[i].Delta == null)
                            {
                                delta = "-";
                            }
                            else
                            {
                                // A dot goes in the last column for an item outside the normal
                                // range, but only when it has a Delta. A null Delta prints a dash
                                // and no dot, even when the range is abnormal.
                                if (Result.Items[i].ResultRange != ResultRange.Normal)
                                {
                                    g.DrawString("●", font3, black, x + 398, y + full * i + 5);
                                }
                                delta = Result.Items[i].Delta.ToStringWithoutUnitAndU_WithSymbol();
                            }
                        }
                        g.DrawString(delta, font1, black, new RectangleF(x + 320, y + full * i + 3, 60, full), stringFormat);

                        g.DrawLine(pen, x + 380, y + full * i, x + 380, y + full * (i + 1));
                        g.DrawLine(pen, x + 435, y + full * i, x + 435, y + full * (i + 1));
                        g.DrawLine(pen, x, y + full * (i + 1), x + 435, y + full * (i + 1));
                    }
                }
        }

        protected virtual void DrawConclusion()
        {
            using (Font font1 = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush black = new SolidBrush(Color.Black))
            using (Pen nomalPen = new Pen(Color.Black, 1f))
            using (StringFormat stringFormat = new StringFormat())
            {
                g.DrawString("结论:", font1, black, new PointF(45, 700));

                // Newlines become spaces, so line breaks come only from the split done by
                // MeasureString.
                string cephResult = conclusion.Replace('\n', ' ');

                // MeasureString returns at most two pieces. Each is drawn 40 below the previous
                // one starting at y 700, so the pieces sit at 700 and 740, just above the rules
                // drawn at 720 and 760.
                List<string> strings = MeasureString(g, cephResult, font1, new SizeF(900, 160));
                int top = 700;
                int i = 0;
                foreach (string s in strings)
                {
                    g.DrawString(s, font1, black, 110, top + i * 40);
                    i++;
                }
                g.DrawLine(nomalPen, 40, 720, 40 + 1080, 720);
                g.DrawLine(nomalPen, 40, 760, 40 + 1080, 760);
            }
        }

        protected virtual void DrawClinic()
        {
            if (Clinic == null)
            {
                return;
            }
            using (var font = new Font("SimSun", 12, FontStyle.Bold))
            using (var brush = new SolidBrush(Color.Black))
            using (StringFormat format = new StringFormat())
            {
                format.Alignment = StringAlignment.Far;
                // The clinic text is right-aligned in a box from x 600 to 1100 at y 770, below the
                // conclusion rules.
                g.DrawString(MakeClinicInfo(), font, brush, new RectangleF(600, 770, 500, 50), format);
            }
        }

        protected void DrawData(List<ICephResultDetail> list)
        {
            if (list != null)
            {
                int count = list.Count;
            }
        }

        private void PrintDoc_BeginPrint(object sender, PrintEventArgs e)
        {
            PrinterSettings(printDoc);
        }

        private void PrintDoc_PrintPage(object sender, PrintPageEventArgs e)
        {
            Print(e);
        }

        private Image GetCephImge()
        {
            // The project image is copied into a new Bitmap, so the painter receives a copy rather
            // than the project's own image. IsShowOutline is passed for two of the painter's
            // flags.
            Image bitmap = new Bitmap(this.Model.Project.Image.Image);
            bitmap = TelsaDex.ViewModelImpl.Controler.Main.CephDataPainter.PaintToImage(this.Model.Project, bitmap, p => p, true,null, true, IsShowOutline, false, IsShowOutline, 1);//打印显示用得到
            return bitmap;
        }

        protected string MakePatientInfo()
        {
            string patientInfo = string.Empty;
            // Requires Patient to be non-null, which DrawPatientInfo checks before calling. The
            // age appears only when it has a value, but the separator and telephone label always
            // follow.
            patientInfo += Patient.Name + "   " + Patient.Sex.GetDescription() + "   ";
            if (Patient.Age.HasValue)
            {
                int age = Patient.Age.Value;
                patientInfo += age.ToString() + "岁";
            }
            patientInfo += "   ";
            patientInfo += "电话:" + Patient.Telephone;
            return patientInfo;
        }

        private string MakeClinicInfo()
        {
            string clinicInfo = string.Empty;
            clinicInfo += Clinic.Name;
            // The telephone part is added only when it is non-empty, so a clinic without one
            // prints its name alone.
            if (!string.IsNullOrEmpty(Clinic.Telephone))
            {
                clinicInfo += "      " + "电话:" + Clinic.Telephone;
            }
            return clinicInfo;
        }

        /// <summary>
        /// Splits str into at most two pieces by the width of size. If the whole string fills no
        /// more than one line, it is returned as the only item. Otherwise prefixes are measured one
        /// character longer each time. At the first prefix that needs a second line, its last
        /// character is dropped; that prefix becomes the first piece and the rest, however long,
        /// the second. Example: if 30 characters fit on a line, a 70-character string yields pieces
        /// of 30 and 40.
        /// </summary>
        protected List<string> MeasureString(Graphics gx, string str, Font f, SizeF size)
        {
            List<string> result = new List<string>();
            //限定格式字符  //测量文字参考格式(度量)
            StringFormat stringFormat = StringFormat.GenericTypographic;
            // Trailing spaces count toward the measured width, so spaces, including those
            // converted from newlines, affect where the break falls.
            stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            int pcharactersFitted = 0, plinesFilled = 0;
            gx.MeasureString(str, f, size, stringFormat, out pcharactersFitted, out plinesFilled);

            if (plinesFilled > 1)
            {
                for (int i = 0; i < str.Length; i++)
                {
                    string temp = str.Substring(0, i + 1);
                    gx.MeasureString(temp, f, size, stringFormat, out pcharactersFitted, out plinesFilled);
                    if (plinesFilled > 1)
                    {
                        temp = temp.Remove(temp.Length - 1);
                        result.Add(temp);
                        result.Add(str.Substring(temp.Length));
                        return result;
                    }
                }
            }
            else
            {
                result.Add(str);
                return result;
            }
            return result;
        }

        /// <summary>
        /// Fits an image of height length and width width into a box of height l and width w at (x,
        /// y), keeping its aspect ratio and centring it on the spare axis.
        /// </summary>
        protected System.Drawing.Rectangle CountImageLocation(int x, int y, int l, int w, int length, int width)//向中间靠拢
        {
            Rectangle rect;
            rect = new Rectangle();
            // Compares aspect ratios: (length / width) times (w / l) below 1 means the image is
            // relatively wider than the box, so the box width is the limit.
            if ((Convert.ToDouble(length) / Convert.ToDouble(width) / l * w) < 1)
            {
                // Width-limited case. A 1000-wide, 800-tall image in the 500 by 600 box gives 0.8
                // × 500 / 600 ≈ 0.67, so the width is 500 and the height 400. Y becomes 70 + (600
                // − 400) / 2 = 170.
                rect.X = x;
                rect.Width = w;
                rect.Height = (int)(Convert.ToDouble(rect.Width) / Convert.ToDouble(width) * Convert.ToDouble(length));
                rect.Y = y + (l - rect.Height) / 2;
            }
            else
            {
                // Height-limited case. A 600-wide, 1200-tall image gives 2 × 500 / 600 ≈ 1.67, so
                // the height is 600 and the width 300. X becomes 60 + (500 − 300) / 2 = 160.
                rect.Y = y;
                rect.Height = l;
                rect.Width = (int)(Convert.ToDouble(rect.Height) / Convert.ToDouble(length) * Convert.ToDouble(width));
                rect.X = x + (w - rect.Width) / 2;
            }
            return rect;
        }
    }
}
