/*
 * Prints a portrait A4 page showing a supplied image under a title and the patient line, followed
 * by an empty conclusion area. It reuses the PrintCephController pipeline, taking clinic, patient
 * and the image from IFusionPrintContext in the constructor. Each step whose base position assumes
 * a landscape page is overridden. Date, doctor and table stay blank, while the inherited
 * DrawClinic still draws the clinic line at its fixed position.
 */
using TelsaDex.Model;
using System;
using System.Drawing;
using System.Drawing.Printing;
using FusionPrintModel = TelsaDex.Model.IFusionPrintContext;

namespace TelsaDex.ViewModelImpl.Controler
{
    public class PrintFusionController : PrintCephController
    {

        private Image resultImage;

        /// <summary>
        /// A null model throws ArgumentNullException. The image reference is kept as given and
        /// drawn on each PrintPage.
        /// </summary>
        public PrintFusionController(FusionPrintModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            this.Clinic = model.ClnicInfo;
            this.Patient = model.PatientInfo;
            this.resultImage = model.PrintImage;
        }

        /// <summary>
        /// Same as the base settings, except that the page stays portrait.
        /// </summary>
        protected override void PrinterSettings(PrintDocument printDocument)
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
            printer.DefaultPageSettings.Landscape = false;

            printer.DefaultPageSettings.Margins.Left = 30;
            printer.DefaultPageSettings.Margins.Top = 30;
            printer.DefaultPageSettings.Margins.Right = 30;
            printer.DefaultPageSettings.Margins.Bottom = 30;
            if (!printDoc.PrintController.IsPreview)
            {
                printDoc.DefaultPageSettings.Margins.Left -= (int)printDoc.DefaultPageSettings.HardMarginX;
                printDoc.DefaultPageSettings.Margins.Top -= (int)printDoc.DefaultPageSettings.HardMarginY;
                printDoc.DefaultPageSettings.Margins.Right += (int)printDoc.DefaultPageSettings.HardMarginX;
                printDoc.DefaultPageSettings.Margins.Bottom += (int)printDoc.DefaultPageSettings.HardMarginY;
            }
        }

        protected override void DrawTitle()
        {
            using (Font font = new Font("SimSun", 18, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            {
                g.DrawString("治疗前后图像比较", font, brush, new PointF(280, 20));
            }
        }

        protected override void DrawPatientInfo()
        {
            if (this.Patient == null)
            {
                return;
            }
            using (Font font = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            {
                g.DrawString(MakePatientInfo(), font, brush, new PointF(50, 60));
            }
        }

        protected override void DrawTitleLine()
        {
            using (Pen pen = new Pen(Color.Black, 2))
            {
                // The rule ends at x 750 to fit the portrait width.
                g.DrawLine(pen, 40, 80, 750, 80);
            }
        }
        protected override void DrawConclusion()
        {
            using (Font font1 = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush black = new SolidBrush(Color.Black))
            using (Pen nomalPen = new Pen(Color.Black, 1f))
            using (StringFormat stringFormat = new StringFormat())
            {
                // Only the label and two writing rules are drawn; no conclusion text is printed.
                g.DrawString("结论:", font1, black, new PointF(45, 1000));
                g.DrawLine(nomalPen, 40, 1020, 750, 1020);
                g.DrawLine(nomalPen, 40, 1060, 750, 1060);
            }
        }

        protected override void DrawDate()
        {
        }

        protected override void DrawDoctor()
        {
        }

        protected override void DrawImage()
        {
            // Drawn at its own size with its top-left corner at (70, 80), without the fitting done
            // by CountImageLocation.
            g.DrawImage(resultImage, new PointF(70, 80));
        }

        protected override void DrawTable()
        {

        }
    }
}
