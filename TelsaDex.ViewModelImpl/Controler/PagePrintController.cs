using System.Drawing;
using System.Drawing.Printing;
using TelsaDex.ViewModel;

namespace TelsaDex.ViewModelImpl.Controler
{
    /// <summary>
    /// Prints a print controller's page as the image its preview draws (PagePreviewPrintController).
    /// Under Mono the printer's graphics (libgdiplus) misplaces and clips text drawn into a layout
    /// rectangle, which would leave the report's tables, conclusion and clinic off the printed page;
    /// the preview's image has them all.
    /// </summary>
    public class PagePrintController : IPrintController
    {
        private readonly IPrintController page;

        public PagePrintController(IPrintController page)
        {
            this.page = page;
        }

        public bool IsShowOutline { get { return page.IsShowOutline; } set { page.IsShowOutline = value; } }

        public bool ShowOutlineEnable { get { return page.ShowOutlineEnable; } set { page.ShowOutlineEnable = value; } }

        public bool ShowOutlineVisible { get { return page.ShowOutlineVisible; } set { page.ShowOutlineVisible = value; } }

        public Image GetPreviewImage()
        {
            return page.GetPreviewImage();
        }

        public void Initialize()
        {
            page.Initialize();
        }

        public void PrintResult()
        {
            using (Image image = page.GetPreviewImage())
            using (var document = new PrintDocument())
            {
                document.DefaultPageSettings.Landscape = image.Width > image.Height;
                document.PrintPage += (s, e) => e.Graphics.DrawImage(image, new Rectangle(Point.Empty, PagePreviewPrintController.PageSize(e.PageSettings)));
                document.Print();
            }
        }
    }
}
