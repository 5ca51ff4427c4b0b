using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;

namespace TelsaDex.ViewModelImpl.Controler
{
    /// <summary>
    /// Draws each page into an image, as PreviewPrintController does, but in the page's orientation:
    /// Mono's PreviewPrintController always makes a portrait image, which cuts a landscape report.
    /// The images are drawn at twice the page's resolution of a hundredth of an inch, for printing.
    /// </summary>
    public class PagePreviewPrintController : PrintController
    {
        private const float Scale = 2;
        private readonly List<PreviewPageInfo> pages = new List<PreviewPageInfo>();
        private Graphics graphics;

        public override bool IsPreview
        {
            get { return true; }
        }

        public override Graphics OnStartPage(PrintDocument document, PrintPageEventArgs e)
        {
            Size size = PageSize(e.PageSettings);
            var image = new Bitmap((int)(size.Width * Scale), (int)(size.Height * Scale));
            pages.Add(new PreviewPageInfo(image, size));
            graphics = Graphics.FromImage(image);
            graphics.Clear(Color.White);
            graphics.ScaleTransform(Scale, Scale);
            return graphics;
        }

        /// <summary>
        /// The page's size in its orientation, in hundredths of an inch.
        /// </summary>
        public static Size PageSize(PageSettings settings)
        {
            Size paper = new Size(settings.PaperSize.Width, settings.PaperSize.Height);
            return settings.Landscape ? new Size(paper.Height, paper.Width) : paper;
        }

        public override void OnEndPage(PrintDocument document, PrintPageEventArgs e)
        {
            graphics.Dispose();
        }

        public PreviewPageInfo[] GetPreviewPageInfo()
        {
            return pages.ToArray();
        }
    }
}
