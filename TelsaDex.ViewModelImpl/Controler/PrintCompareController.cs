/*
 * Prints a comparison of two measurement results by reusing the PrintCephController page pipeline
 * with several steps replaced. The constructor copies clinic, patient, comparison result and
 * dentition stage straight from the IComparePrintContext instead of going through Initialize.
 * Date, doctor and image are suppressed, the title changes, and DrawTable lays out a wider grid of
 * the comparison items. The inherited landscape A4 settings, patient line, title rule, conclusion
 * area and clinic line still print; conclusion keeps its empty initial value here, so only its
 * label and rules appear.
 */
using TelsaDex.Model;
using TelsaDex.Util.Widget;
using System;
using System.Drawing;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler
{
    public class PrintCompareController : PrintCephController
    {
        
        public ICephResultCompareDetail Compare { get; set; }

        /// <summary>
        /// The base constructor runs first, so the print events are already wired when these fields
        /// are filled. A null model throws ArgumentNullException.
        /// </summary>
        public PrintCompareController(IComparePrintContext model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            this.Clinic = model.ClnicInfo;
            this.Patient = model.PatientInfo;
            this.Compare = model.CompareResult;
            this.dentitionStage = model.DentitionStage;
        }

        /// <summary>
        /// Replaces the base logic entirely, so ShowOutlineEnable and IsShowOutline keep their
        /// defaults and only the visibility flag is cleared.
        /// </summary>
        protected override void InitOutlineState()
        {
            ShowOutlineVisible = false;
        }

        protected override void DrawTitle()
        {
            using (Font font = new Font("SimSun", 18, FontStyle.Bold))
            using (Brush brush = new SolidBrush(Color.Black))
            {
                g.DrawString("两次测算结果比较", font, brush, new PointF(500 - 30, 0));
            }
        }

        protected override void DrawDate()
        {
            //no DrawDate
        }

        protected override void DrawDoctor()
        {
            //no DrawDoctor
        }

        protected override void DrawImage()
        {
            //no DrawImage
        }

        /// <summary>
        /// Uses the same 25-row scheme as the base table, but starts at (150, 80) and is 880 wide.
        /// Borders sit at offsets 0, 160, 320, 480, 640, 800 and 880 for the item, expected, first,
        /// second, delta and trend columns.
        /// </summary>
        protected override void DrawTable()
        {
            float x = 150;
            float y = 80;
            float half = 23f;
            float full = 23f;
            using (Font font1 = new Font("SimSun", 12, FontStyle.Bold))
            using (Brush black = new SolidBrush(Color.Black))
            using (Brush lightGray = new SolidBrush(Color.LightGray))
            using (Pen pen = new Pen(Color.Black, 1))
            using (StringFormat stringFormat = new StringFormat())
            {
                if (Compare != null)
                {
                    // When Compare is null nothing is drawn, header included.
                    g.FillRectangle(lightGray, x, y, 880, full);

                    g.DrawLine(pen, x, y, x + 880, y);
                    g.DrawLine(pen, x, y, x, y + half);
                    g.DrawLine(pen, x + 160, y, x + 160, y + half);
                    g.DrawLine(pen, x + 320, y, x + 320, y + half);
                    g.DrawLine(pen, x + 480, y, x + 480, y + half);
                    g.DrawLine(pen, x + 640, y, x + 640, y + half);
                    g.DrawLine(pen, x + 800, y, x + 800, y + half);
                    g.DrawLine(pen, x + 880, y, x + 880, y + half);
                    g.DrawLine(pen, x, y + half, x + 880, y + half);

                    stringFormat.Alignment = StringAlignment.Near;
                    g.DrawString("标准值（" + dentitionStage.GetDescription().Replace("牙", string.Empty) + ")", font1, black, new RectangleF(x + 190, y + 3, 120, half), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("治疗前", font1, black, new RectangleF(x + 360, y + 3, 76, half), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("治疗后", font1, black, new RectangleF(x + 520, y + 3, 76, half), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("治疗前后变化", font1, black, new RectangleF(x + 662, y + 3, 116, half), stringFormat);

                    stringFormat.Alignment = StringAlignment.Center;
                    g.DrawString("趋势", font1, black, new RectangleF(x + 805, y + 3, 76, half), stringFormat);

                    y += half;
                    g.DrawLine(pen, x, y, x, y + full * 25);

                    // Exactly 25 rows are drawn. Items beyond the 25th are dropped, and rows
                    // without an item are left blank.
                    for (int i = 0; i < 25; i++)
                    {
                        //Item
                        g.FillRectangle(lightGray, x + 1, y + full * i + 1, 160, full - 1);
                        stringFormat.Alignment = StringAlignment.Far;
                        string itemName = string.Empty;
                        if (i < Compare.Items.Count)
                        {
                            itemName = Compare.Items[i].ItemMeta.Text;
                        }
                        g.DrawString(itemName, font1, black, new RectangleF(x, y + full * i + 3, 150, full), stringFormat);

                        //Expected Value
                        g.DrawLine(pen, x + 160, y + full * i, x + 160, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string expectedValue = string.Empty;
                        if (i < Compare.Items.Count)
                        {
                            // A null expected value for the dentition stage prints a dash. The
                            // same null-to-dash rule applies to the first value, second value and
                            // delta.
                            if (Compare.Items[i].ItemMeta.GetExpectedValue(dentitionStage) == null)
                            {
                                expectedValue = "-";
                            }
                            else
                            {
                                expectedValue = Compare.Items[i].ItemMeta.GetExpectedValue(dentitionStage).ToStringWithoutUnit();
                            }
                        }
                        g.DrawString(expectedValue, font1, black, new RectangleF(x + 170, y + full * i + 3, 140, full), stringFormat);

                        //first value
                        g.DrawLine(pen, x + 320, y + full * i, x + 320, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string firstValue = string.Empty;
                        if (i < Compare.Items.Count)
                        {
                            if (Compare.Items[i].FirstValue == null)
                            {
                                firstValue = "-";
                            }
                            else
                            {
                                firstValue = Compare.Items[i].FirstValue.ToStringWithoutUnitAndU();
                            }
                        }
                        g.DrawString(firstValue, font1, black, new RectangleF(x + 370, y + full * i + 3, 100, full), stringFormat);

                        //second value
                        g.DrawLine(pen, x + 480, y + full * i, x + 480, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string secondValue = string.Empty;
                        if (i < Compare.Items.Count)
                        {
                            if (Compare.Items[i].SecondValue == null)
                            {
                                secondValue = "-";
                            }
                            else
                            {
                                secondValue = Compare.Items[i].SecondValue.ToStringWithoutUnitAndU();
                            }
                        }
                        g.DrawString(secondValue, font1, black, new RectangleF(x + 530, y + full * i + 3, 100, full), stringFormat);

                        //delta
                        g.DrawLine(pen, x + 640, y + full * i, x + 640, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Far;
                        string delta = string.Empty;
                        if (i < Compare.Items.Count)
                        {
                            if (Compare.Items[i].Delta == null)
                            {
                                delta = "-";
                            }
                            else
                            {
                                // The delta uses the signed formatter, unlike the first and second
                                // values.
                                delta = Compare.Items[i].Delta.ToStringWithoutUnitAndU_WithSymbol();
                            }
                        }
                        g.DrawString(delta, font1, black, new RectangleF(x + 690, y + full * i + 3, 100, full), stringFormat);

                        g.DrawLine(pen, x + 800, y + full * i, x + 800, y + full * (i + 1));
                        stringFormat.Alignment = StringAlignment.Center;
                        string resultString = string.Empty;
                        // IsPositive has three states: no value prints a dash, true a check mark
                        // and false a cross. The cell is centred, unlike the right-aligned
                        // numbers.
                        if (i < Compare.Items.Count)
                        {
                            if (!Compare.Items[i].IsPositive.HasValue)
                            {
                                resultString = "-";
                            }
                            else if (Compare.Items[i].IsPositive.Value)
                            {
                                resultString = "√";
                            }
                            else
                            {
                                resultString = "×";
                            }
                        }
                        g.DrawString(resultString, font1, black, new RectangleF(x + 800, y + full * i + 3, 80, full), stringFormat);

                        g.DrawLine(pen, x + 880, y + full * i, x + 880, y + full * (i + 1));
                        g.DrawLine(pen, x, y + full * (i + 1), x + 880, y + full * (i + 1));
                    }
                }
            }
        }

    }
}
