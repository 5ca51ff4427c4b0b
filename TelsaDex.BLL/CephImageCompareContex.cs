/*
 * Builds a side-by-side and overlaid comparison of two cephalometric projects. It loads both X-ray
 * images and their landmark points, and when both projects have mappers it enlarges one image so
 * both share the same mapper scale. It mirrors the second image when its S-to-N direction opposes
 * the first, and keeps the S and N pairs as anchors for an affine overlay. FirstProjectImage,
 * SecondProjectImage and ResultImage each render a fresh bitmap from the current settings. The
 * setters for visibility, contrast, opacity and picking change that state and raise the Update
 * events that prompt a re-read. Print registers this instance as the print context and opens the
 * print dialog, and PrintImage supplies a scaled black tracing with a legend and no X-ray.
 */
using TelsaDex.BLL.RelationshipAlgorithm;
using TelsaDex.Model;
using TelsaDex.Util.ImageProcess;
using TelsaDex.View.Presenter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using TelsaDex.App;
using TelsaDex.ViewInterface;
using Microsoft.Practices.Unity;

namespace TelsaDex.BLL
{
    /// <summary>
    /// Implements both the compare context and the print context, so the same loaded images, points
    /// and anchors back the on-screen comparison and the printed tracing.
    /// </summary>
    class CephImageCompareContex : ICephImageCompareContext, IFusionPrintContext
    {
        /// <summary>
        /// Starting overlay opacity; RestoreImage resets to it and ImageOpacity adds to it.
        /// </summary>
        private static readonly int OPACITY_DEFAULT = 150;
        /// <summary>
        /// Box that PrintCephImage fits the larger image into through ZoomRate; the print bitmap
        /// keeps the source aspect ratio, so usually only one side reaches the box.
        /// </summary>
        private static readonly int EXPECTED_IMAGE_WIDTH = 650;
        private static readonly int EXPECTED_IMAGE_HEIGHT = 870;

        /// <summary>
        /// Screen marker size; POINT_DIAMETER_PRINT is used only for the hatched markers drawn when
        /// printing a transformed project.
        /// </summary>
        private static readonly int POINT_DIAMETER = 7;
        private static readonly int POINT_DIAMETER_PRINT = 9;
        private static readonly float TEXT_FONT_SIZE = 12f;
        private static readonly string TEXT_FONT_NAME = "SimSun";
        private static readonly Color FIRST_CEPH_COLOR = Color.DodgerBlue;
        private static readonly Color SECOND_CEPH_COLOR = Color.Red;
        /// <summary>
        /// Label displacement used by DrawText: right by Width unless isOffset, and always up by
        /// Height above the text's own height.
        /// </summary>
        private static readonly Size TEXT_OFFSET = new Size(10, 10);
        private static readonly int LINE_WIDTH = 2;

        private static readonly String TEXT_ADJUST_CONTRAST = "鼠标滚轮滑动可以调节该图像的对比度。";
        private static readonly String TEXT_ADJUST_OPCITY = "鼠标滚轮滑动可以调节上层图像的透明度。";

        /// <summary>
        /// True when the first image's pixel area is at least the second's (ties go to the first),
        /// decided before any mapper scaling; the larger image becomes the fixed canvas and the
        /// other is warped onto it.
        /// </summary>
        private Boolean isFstBig;
        /// <summary>
        /// Working images: after construction one of them may be enlarged by mapper scaling and
        /// sndImg may be mirrored, so their sizes need not match the projects' images.
        /// </summary>
        private Image fstImg;
        private Image sndImg;
        /// <summary>
        /// Never reassigned after the constructor, while sndImg may be replaced by scaling or
        /// mirroring; it feeds only the second panel.
        /// </summary>
        private Image sndImgForProject;
        private ICephProject fstProject;
        private ICephProject sndProject;
        /// <summary>
        /// Landmarks in working-image coordinates; scaling and mirroring replace entries by index
        /// instead of changing the shared instances.
        /// </summary>
        private List<CephPointInfo> fstCephPnts;
        private List<CephPointInfo> sndCephPnts;
        /// <summary>
        /// Starts with the same CephPointInfo objects as sndCephPnts; because later steps replace
        /// entries in sndCephPnts by index, this list keeps the unscaled, unmirrored positions.
        /// </summary>
        private List<CephPointInfo> sndCephPntsForProject;
        /// <summary>
        /// Outline definitions: Item1 and Item2 are the landmark Ids of the two endpoints, and
        /// Item3 is the label drawn at the line's midpoint.
        /// </summary>
        private readonly List<Tuple<String, String, String>> cephLines;
        /// <summary>
        /// Affine anchors: index 0 is the first project's S point and index 1 its N point;
        /// beMatchedPnts holds the same for the second project, mirrored when the second image is
        /// flipped.
        /// </summary>
        private List<PointF> basePnts = new List<PointF>();
        private List<PointF> beMatchedPnts = new List<PointF>();

        /// <summary>
        /// These carry no data; the image property getters re-render on every read, so a handler
        /// only needs to read them again.
        /// </summary>
        public event EventHandler UpdateFstImage;
        public event EventHandler UpdateSndImage;
        public event EventHandler UpdateResultImgae;
        public event EventHandler UpdateControlState;
        public event EventHandler UpdateImagePickState;
        public event EventHandler UpdateReminderText;
        public event ShowMessagetEventHandler ShowMessage;

        /// <summary>
        /// Owner window for the print dialog.
        /// </summary>
        TelsaDex.ViewInterface.IView mainView;

        /// <summary>
        /// Warns first if a mapper is missing, then raises the control-state update and the three
        /// image updates so the view draws its initial contents.
        /// </summary>
        public void ViewShown()
        {
            this.ExistMapper();

            UpdateControlState?.Invoke(this, EventArgs.Empty);
            UpdateFstImage?.Invoke(this, EventArgs.Empty);
            UpdateSndImage?.Invoke(this, EventArgs.Empty);
            UpdateResultImgae?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Returns both contrast offsets to 0 and opacity to its default, then redraws; the
        /// visibility flags and pick state are left as they are.
        /// </summary>
        public void RestoreImage()
        {
            firstImageContrastValue = 0;
            secondImageContrastValue = 0;
            imageOpacityValue = OPACITY_DEFAULT;
            UpdateFstImage?.Invoke(this, EventArgs.Empty);
            UpdateSndImage?.Invoke(this, EventArgs.Empty);
            UpdateResultImgae?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Registers this instance under the name FusionPrintContext with a container-controlled
        /// lifetime before resolving the presenter, so the registration is already in the container
        /// when Resolve runs; each Print registers it again under the same name.
        /// </summary>
        public void Print()
        {
            App.TelsaDexApp.GetMainContainer().RegisterInstance(
                "FusionPrintContext",
                this as IFusionPrintContext,
                new ContainerControlledLifetimeManager()
                );

            PrintFusionPresenter printFusionPresenter = TelsaDexApp.GetMainContainer().Resolve<PrintFusionPresenter>();
            printFusionPresenter.View.ShowDialog(this.mainView);
        }

        /// <summary>
        /// Order matters: points are built before scaling so ScaleImageAndePoint can rescale them.
        /// The S/N anchors are read after scaling, so they use scaled coordinates. The mirror check
        /// runs last, so it flips anchors and points that are already scaled. Both projects must
        /// have landmarks with text S and N; otherwise FirstOrDefault yields null and reading
        /// Location throws.
        /// </summary>
        public CephImageCompareContex(IContext context, String firstProjectId, String secondProjectId, TelsaDex.ViewInterface.IView mainView)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }

            this.Context = context;
            this.mainView = mainView;

            // Both lookups are used without a null check, so both ids must resolve to projects
            // that have an image.
            fstProject = this.Context.GetProjectById(firstProjectId);
            sndProject = this.Context.GetProjectById(secondProjectId);

            // new Bitmap(Image) makes a copy, so the later scaling, flipping and disposal here act
            // on these copies and not on the projects' images.
            fstImg = new Bitmap(fstProject.Image.Image);
            sndImg = new Bitmap(sndProject.Image.Image);
            // At this point both fields refer to the same bitmap; only sndImg is reassigned later.
            sndImgForProject = sndImg;

            // Example: 800x1000 (800000) against 1000x900 (900000) makes the second image the big
            // one.
            int fstImgArea = fstImg.Width * fstImg.Height;
            int sndImgArea = sndImg.Width * sndImg.Height;
            if (fstImgArea >= sndImgArea)
            {
                this.isFstBig = true;
            }
            else {
                this.isFstBig = false;
            }

            ConstructCephPointInfo();
            // Scaling needs both mappers; with either one missing, the images keep their pixel
            // sizes and ExistMapper warns when the view is shown.
            if (fstProject.Mapper != null && sndProject.Mapper != null)
            {
                ScaleImageAndePoint();
            }

            ConstrctStandardPointInfo();

            // The sign of S.X minus N.X tells on which side N lies relative to S. Example: first
            // S=400, N=600 gives -200; second S=700, N=500 gives 200. The product is negative, so
            // the second image is mirrored. A zero difference on either side never triggers the
            // flip.
            int fstDirection = 
                fstCephPnts.FirstOrDefault(r => r.Text == "S").Location.X
                - fstCephPnts.FirstOrDefault(r => r.Text == "N").Location.X;

            int sndDirection =
                sndCephPnts.FirstOrDefault(r => r.Text == "S").Location.X
                   - sndCephPnts.FirstOrDefault(r => r.Text == "N").Location.X;

            if (fstDirection * sndDirection < 0) 
            {
                InverseImageAndCephPoint();
            }

            // The five outlines DrawOutline draws, in this order.
            cephLines = new List<Tuple<string, string, string>>();
            cephLines.Add(new Tuple<string, string, string>("2938D04F64704C38B7FC94659CDD5D07", "68CB33DAD61D43A2B077559249531151", "SN"));
            cephLines.Add(new Tuple<string, string, string>("048D5FBEEF2040E382EAB4D6B43C5BCB", "B5A2DADD2BED47F989F7C1F2423238EE", "FH"));
            cephLines.Add(new Tuple<string, string, string>("AF9532B9C4674B8EB120FA445F8BD836", "2C222A3B7EC64DE3B37046A5A952C4FB", "MP"));
            cephLines.Add(new Tuple<string, string, string>("C3DD80BF06094D62A88C46F708F314FF", "4A27CECFE1104B35A03AB244FD98D6CC", "RP"));
            cephLines.Add(new Tuple<string, string, string>("CA5CE55A4EB14F41BD7587A0DB456101", "6E70AC7576A843DDA67F050802C0C911", "PP"));
        }

        private IContext Context
        {
            get;
            set;
        }

        /// <summary>
        /// Each of the three visibility setters redraws only when the value actually changes, and
        /// the change affects all three rendered images.
        /// </summary>
        public Boolean ShowXRayImage
        {
            get
            {
                return this.showXRayImage;
            }
            set
            {
                if (this.showXRayImage != value)
                {
                    this.showXRayImage = value;

                    UpdateFstImage?.Invoke(this, EventArgs.Empty);
                    UpdateSndImage?.Invoke(this, EventArgs.Empty);
                    UpdateResultImgae?.Invoke(this, EventArgs.Empty);
                }

            }
        }

        public Boolean ShowCephPoint
        {
            get
            {
                return this.showCephPoint;
            }
            set
            {
                if (this.showCephPoint != value)
                {
                    this.showCephPoint = value;

                    UpdateFstImage?.Invoke(this, EventArgs.Empty);
                    UpdateSndImage?.Invoke(this, EventArgs.Empty);
                    UpdateResultImgae?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public Boolean ShowCephLine
        {
            get
            {
                return this.showCephLine;
            }
            set
            {
                if (this.showCephLine != value)
                {
                    this.showCephLine = value;

                    UpdateFstImage?.Invoke(this, EventArgs.Empty);
                    UpdateSndImage?.Invoke(this, EventArgs.Empty);
                    UpdateResultImgae?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Opacity passed to AdjustOpacity for the overlaid image; nothing here clamps it.
        /// </summary>
        private Int32 imageOpacityValue = OPACITY_DEFAULT;
        private Boolean showXRayImage = true;
        private Boolean showCephPoint = true;
        private Boolean showCephLine = true;

        /// <summary>
        /// Contrast offset handed to AdjustContrast for the first image; the public setter adds to
        /// it instead of replacing it.
        /// </summary>
        Int32 firstImageContrastValue;
        /// <summary>
        /// Write-only and cumulative: each write adds value / 20, and the integer division
        /// truncates toward zero. Example: 120 adds 6, -130 adds -6, and any value from -19 to 19
        /// adds nothing.
        /// </summary>
        public int FirstImageContrast
        {
            set
            {
                this.firstImageContrastValue += (value / 20);

                UpdateFstImage?.Invoke(this, EventArgs.Empty);
                UpdateResultImgae?.Invoke(this, EventArgs.Empty);
            }
        }

        Int32 secondImageContrastValue;
        /// <summary>
        /// Same accumulation as FirstImageContrast, but only the second panel and the result are
        /// redrawn.
        /// </summary>
        public int SecondImageContrast
        {
            set
            {
                this.secondImageContrastValue += (value / 20);

                UpdateSndImage?.Invoke(this, EventArgs.Empty);
                UpdateResultImgae?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Accumulates like the contrast setters, so writing 240 raises opacity from 150 to 162.
        /// Only the result image uses opacity, so only that image is redrawn.
        /// </summary>
        public int ImageOpacity
        {
            set
            {
                this.imageOpacityValue += (value / 20);
                UpdateResultImgae?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Each read renders a new bitmap of the first image with its points and lines in its own
        /// coordinates; the caller owns the returned image.
        /// </summary>
        public Image FirstProjectImage
        {
            get
            {
                return this.ResetProjectImage(this.fstCephPnts, this.fstImg, this.firstImageContrastValue, FIRST_CEPH_COLOR);
            }
        }

        /// <summary>
        /// Uses the constructor's second bitmap and the untouched point list, so this panel shows
        /// the second project as placed, even when the overlay uses a scaled or mirrored copy.
        /// </summary>
        public Image SecondProjectImage
        {
            get
            {
                return this.ResetProjectImage(this.sndCephPntsForProject, this.sndImgForProject, this.secondImageContrastValue, SECOND_CEPH_COLOR);
            }
        }

        /// <summary>
        /// Rebuilt on every read from the current flags, contrast and opacity.
        /// </summary>
        public Image ResultImage
        {
            get
            {
                return this.ResetResultImage();
            }
        }

        /// <summary>
        /// The three pick flags exclude one another: each setter clears the other two, and setting
        /// one to false leaves none picked. The first image starts picked.
        /// </summary>
        private bool pickFstImage = true;
        public Boolean PickFstImage
        {
            get
            {
                return this.pickFstImage;
            }
            set
            {
                this.pickFstImage = value;
                this.pickSndImage = false;
                this.pickResultImage = false;

                UpdateReminderText?.Invoke(this, EventArgs.Empty);
                UpdateImagePickState?.Invoke(this, EventArgs.Empty);
            }
        }

        private Boolean pickSndImage;
        public Boolean PickSndImage
        {
            get
            {
                return this.pickSndImage;
            }
            set
            {
                this.pickFstImage = false;
                this.pickSndImage = value;
                this.pickResultImage = false;

                UpdateReminderText?.Invoke(this, EventArgs.Empty);
                UpdateImagePickState?.Invoke(this, EventArgs.Empty);
            }
        }

        private Boolean pickResultImage;
        public Boolean PickResultImage
        {
            get
            {
                return this.pickResultImage;
            }
            set
            {
                this.pickFstImage = false;
                this.pickSndImage = false;
                this.pickResultImage = value;

                UpdateReminderText?.Invoke(this, EventArgs.Empty);
                UpdateImagePickState?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The opacity hint is returned only while the result image is picked; otherwise, including
        /// when nothing is picked, the contrast hint is returned.
        /// </summary>
        public string ReminderText 
        {
            get 
            { 
                if (this.pickResultImage)
                {
                    return TEXT_ADJUST_OPCITY;
                }
                return TEXT_ADJUST_CONTRAST;
            }
        }

        public IClinic ClnicInfo
        {
            get { return this.Context.ClinicInfo; }
        }

        public IPatient PatientInfo
        {
            // The patient is looked up through the first project only.
            get { return this.Context.GetPatientByProjectId(this.fstProject.Id); }
        }

        /// <summary>
        /// Rendered anew on each read.
        /// </summary>
        public Image PrintImage
        {
            get { return PrintCephImage(); }
        }
        #region private

        /// <summary>
        /// Only warns through ShowMessage, and only when either project lacks a mapper; nothing is
        /// blocked, and nothing appears without a subscriber.
        /// </summary>
        private void ExistMapper() 
        {
            if (fstProject.Mapper == null || sndProject.Mapper == null)
            {
                MessageEventArgs messageEventArgs = new MessageEventArgs();
                messageEventArgs.Buttons = MessageButtons.OK;
                messageEventArgs.Caption = TelsaDexApp.ApplicationName;
                messageEventArgs.DefaultButton = MessageDefaultButton.Button1;
                messageEventArgs.Icon = MessageIcon.Warning;
                messageEventArgs.Text = "治疗前后图像未设置标尺，无法准确比较，请确认添加标尺。";

                ShowMessage?.Invoke(this, messageEventArgs);
            }

        }

        /// <summary>
        /// The canvas takes the larger image's size. The larger image is drawn as is, and the
        /// smaller one, with its points and lines, is carried onto it by the S/N affine transform.
        /// The last flag in the calls below offsets the second project's labels, so the two label
        /// sets are drawn at different offsets.
        /// </summary>
        private Image ResetResultImage()
        {
            Int32 width = 0;
            Int32 height = 0;
            if (isFstBig)
            {
                width = fstImg.Width;
                height = fstImg.Height;
            }
            else
            {
                width = sndImg.Width;
                height = sndImg.Height;
            }

            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
            {
                if (this.showXRayImage)
                {
                    Size imageSize = new Size(result.Width, result.Height);
                    if (isFstBig)
                    {
                        DrawImage(g, imageSize, fstImg, basePnts, sndImg, beMatchedPnts);
                    }
                    else 
                    {
                        DrawImage(g, imageSize, sndImg, beMatchedPnts, fstImg, basePnts);
                    }
                }

                if (this.showCephPoint)
                {
                    // isAffine is true only for the smaller image's project, because the larger
                    // one already matches the canvas.
                    DrawCephPoint(g, fstCephPnts, basePnts, beMatchedPnts, FIRST_CEPH_COLOR, !isFstBig, false);
                    DrawCephPoint(g, sndCephPnts, basePnts, beMatchedPnts, SECOND_CEPH_COLOR, isFstBig, true);
                }

                if (this.showCephLine)
                {
                    DrawOutline(g, fstCephPnts, basePnts, beMatchedPnts, FIRST_CEPH_COLOR, !isFstBig, false);
                    DrawOutline(g, sndCephPnts, basePnts, beMatchedPnts, SECOND_CEPH_COLOR, isFstBig, true);
                }
            }

            return result;
        }

        /// <summary>
        /// Draws one panel in its own coordinates: isAffine is false, so the anchor lists passed
        /// along are not used for transforming.
        /// </summary>
        private Image ResetProjectImage(List<CephPointInfo> pntInfo, Image img, int constrastVl, Color color)
        {
            Bitmap bitmap = new Bitmap(img.Width, img.Height);

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                if (this.showXRayImage)
                {
                    // The contrast-adjusted copy is disposed right after drawing; img itself is
                    // kept.
                    using (Image image = img.AdjustContrast(constrastVl))
                    {
                        g.DrawImage(image, 0, 0, img.Width, img.Height);
                    }
                }

                if (this.showCephPoint)
                {
                    DrawCephPoint(g, pntInfo, basePnts, beMatchedPnts, color, false, false);
                }

                if (this.showCephLine)
                {
                    DrawOutline(g, pntInfo, basePnts, beMatchedPnts, color, false, false);
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Fits the larger image's size into the 650x870 box and scales copies of the points and
        /// anchors by the same rate. It then draws only markers, outlines and the legend in black
        /// on a new bitmap; the X-ray itself is not drawn. Working on copies leaves the live lists
        /// untouched.
        /// </summary>
        private Image PrintCephImage()
        {
            Int32 width = 0;
            Int32 height = 0;

            if (isFstBig)
            {
                width = fstImg.Width;
                height = fstImg.Height;
            }
            else
            {
                width = sndImg.Width;
                height = sndImg.Height;
            }

            // Example: a 1000x2000 (width x height) source gives 870 / 2000 = 0.435, so the bitmap
            // is 435x870.
            double zoomRate = ZoomRate(EXPECTED_IMAGE_HEIGHT, EXPECTED_IMAGE_WIDTH, height, width);
            Bitmap bitmap = new Bitmap((int)(width*zoomRate), (int)(height*zoomRate));

            List<CephPointInfo> fstPointCopy = new List<CephPointInfo>();
            foreach (CephPointInfo info in this.fstCephPnts)
            {
                // Coordinates are truncated after scaling, so each point may shift by up to one
                // pixel toward the origin.
                fstPointCopy.Add(new CephPointInfo(new Point((int)(info.Location.X * zoomRate), (int)(info.Location.Y * zoomRate)), info.Text, info.Id));
            }

            List<CephPointInfo> sndPointCopy = new List<CephPointInfo>();
            foreach (CephPointInfo info in this.sndCephPnts)
            {
                sndPointCopy.Add(new CephPointInfo(new Point((int)(info.Location.X * zoomRate), (int)(info.Location.Y * zoomRate)), info.Text, info.Id));
            }

            List<PointF> bsPntsCopy = new List<PointF>();
            List<PointF> matchPntsCopy = new List<PointF>();

            foreach (PointF tmpPnt in this.basePnts)
            {
                bsPntsCopy.Add(new PointF((float)(tmpPnt.X * zoomRate), (float)(tmpPnt.Y * zoomRate)));
            }

            foreach (PointF tmpPnt in this.beMatchedPnts)
            {
                matchPntsCopy.Add(new PointF((float)(tmpPnt.X * zoomRate), (float)(tmpPnt.Y * zoomRate)));
            }

            using (Graphics g = Graphics.FromImage(bitmap))
            {
                // The smaller image's project is transformed and gets hatched points and dashed
                // lines, which separates the two projects when both are drawn in black.
                DrawCephPoint(g, fstPointCopy, bsPntsCopy, matchPntsCopy, Color.Black, !isFstBig, false, true);
                DrawCephPoint(g, sndPointCopy, bsPntsCopy, matchPntsCopy, Color.Black, isFstBig, true, true);
                DrawOutline(g, fstPointCopy, bsPntsCopy, matchPntsCopy, Color.Black, !isFstBig, false, true);
                DrawOutline(g, sndPointCopy, bsPntsCopy, matchPntsCopy, Color.Black, isFstBig, true, true);
                DrawLegend(g, bitmap, Color.Black);
            }

            return bitmap;
        }
        //获取较小的放大倍数
        private double ZoomRate(int expectedHeight, int expectedWidth, int height, int width)
        {
            // Equivalent to (height / width) >= (expectedHeight / expectedWidth): the image is
            // relatively taller than the target, so height limits the scale.
            if ((double)height / width / expectedHeight * expectedWidth >= 1d)
            {
                // Height limits the scale here; both branches return the smaller of the two
                // ratios, so the result always fits inside the box.
                return (double)expectedHeight / height;
            }
            else
            {
                return (double)expectedWidth / width;
            }
        }
        /// <summary>
        /// Reads each landmark's coordinates from the .Value.X of its X and Y entries and truncates
        /// them to integers. The second project's info objects go into both second-project lists.
        /// </summary>
        private void ConstructCephPointInfo()
        {
            IList<ICephPoint> fstPoints = fstProject.Points;
            IList<ICephPoint> sndPoints = sndProject.Points;

            fstCephPnts = new List<CephPointInfo>();
            sndCephPnts = new List<CephPointInfo>();
            sndCephPntsForProject = new List<CephPointInfo>();

            foreach (ICephPoint point in fstPoints)
            {
                CephPointInfo info = new CephPointInfo(
                    new Point((Int32)(point.Location.X.Value.X), (Int32)(point.Location.Y.Value.X)),
                    point.PointMeta.Text,
                    point.PointMeta.Id
                );

                fstCephPnts.Add(info);
            }

            foreach (ICephPoint point in sndPoints)
            {
                CephPointInfo info = new CephPointInfo(
                    new Point((Int32)(point.Location.X.Value.X), (Int32)(point.Location.Y.Value.X)),
                    point.PointMeta.Text,
                    point.PointMeta.Id
                );

                sndCephPnts.Add(info);
                this.sndCephPntsForProject.Add(info);
            }
        }

        /// <summary>
        /// Both anchor lists use the same order, S then N, so their entries pair up by index.
        /// </summary>
        private void ConstrctStandardPointInfo()
        {
            CephPointInfo fstSPoint = fstCephPnts.FirstOrDefault(r => r.Text == "S");
            CephPointInfo fstNPoint = fstCephPnts.FirstOrDefault(r => r.Text == "N");

            this.basePnts.Add(new PointF(fstSPoint.Location.X, fstSPoint.Location.Y));
            this.basePnts.Add(new PointF(fstNPoint.Location.X, fstNPoint.Location.Y));

            CephPointInfo sndSPoint = sndCephPnts.FirstOrDefault(r => r.Text == "S");
            CephPointInfo sndNPoint = sndCephPnts.FirstOrDefault(r => r.Text == "N");

            this.beMatchedPnts.Add(new PointF(sndSPoint.Location.X, sndSPoint.Location.Y));
            this.beMatchedPnts.Add(new PointF(sndNPoint.Location.X, sndNPoint.Location.Y));
        }

        /// <summary>
        /// Mirrors about the vertical centre line with x' = width - 1 - x, using the width of
        /// sndImg after any scaling. Example: a width of 1000 maps x = 200 to 799.
        /// </summary>
        private void InverseImageAndCephPoint()
        {
            this.sndImg = this.sndImg.HorizontalFlip();

            this.beMatchedPnts[0] = new PointF(this.sndImg.Width - 1 - this.beMatchedPnts[0].X, this.beMatchedPnts[0].Y);
            this.beMatchedPnts[1] = new PointF(this.sndImg.Width - 1 - this.beMatchedPnts[1].X, this.beMatchedPnts[1].Y);

            // The second panel keeps the points as placed (sndCephPntsForProject, neither scaled nor
            // flipped), matching sndImgForProject, while sndCephPnts gets the mirrored ones used
            // for the overlay.
            for (int tmp = 0; tmp < this.sndCephPnts.Count; tmp++)
            {
                CephPointInfo sndPnt = new CephPointInfo(
                    new Point((sndImg.Width - 1 - this.sndCephPnts[tmp].Location.X), this.sndCephPnts[tmp].Location.Y),
                    this.sndCephPnts[tmp].Text,
                    this.sndCephPnts[tmp].Id
                );

                this.sndCephPnts[tmp] = sndPnt;
            }
        }

        /// <summary>
        /// Brings both images to the larger of the two mapper Scale.X values by enlarging the image
        /// with the smaller value, along with its points. Example: scales 0.2 and 0.1 give a rate
        /// of 2, so a 500x400 second image becomes 1000x800 and a point at (100, 50) moves to (200,
        /// 100). Equal scales take the else branch with rate 1, which re-renders the first image at
        /// the same size.
        /// </summary>
        private void ScaleImageAndePoint()
        {
            Double zoomRate = 0;
            Bitmap backgroundImage = null;

            if (this.fstProject.Mapper.Scale.Value.X > this.sndProject.Mapper.Scale.Value.X)
            {
                zoomRate = this.fstProject.Mapper.Scale.Value.X / this.sndProject.Mapper.Scale.Value.X;
                backgroundImage = new Bitmap((Int32)(this.sndImg.Width * zoomRate), (Int32)(this.sndImg.Height * zoomRate));

                this.ModifyCephPointLocation(this.sndCephPnts, zoomRate);

                using (Graphics g = Graphics.FromImage(backgroundImage))
                {
                    g.DrawImage(this.sndImg, 0, 0, backgroundImage.Width, backgroundImage.Height);
                }

                // The replaced image stays: it is the second panel's sndImgForProject.
                this.sndImg = backgroundImage;
            }
            else
            {
                zoomRate = this.sndProject.Mapper.Scale.Value.X / this.fstProject.Mapper.Scale.Value.X;
                backgroundImage = new Bitmap((Int32)(this.fstImg.Width * zoomRate), (Int32)(this.fstImg.Height * zoomRate));

                this.ModifyCephPointLocation(this.fstCephPnts, zoomRate);

                using (Graphics g = Graphics.FromImage(backgroundImage))
                {
                    g.DrawImage(this.fstImg, 0, 0, backgroundImage.Width, backgroundImage.Height);
                }

                // The old first bitmap is the constructor's copy and no other field refers to it,
                // so it is disposed before it is replaced.
                this.fstImg.Dispose();
                this.fstImg = backgroundImage;
            }
        }

        /// <summary>
        /// Replaces each entry with a new scaled instance instead of changing it, so lists that
        /// share the old instances keep their positions.
        /// </summary>
        private void ModifyCephPointLocation(List<CephPointInfo> input, double zoomRate)
        {
            for (int tmp = 0; tmp < input.Count; tmp++)
            {
                input[tmp] = new CephPointInfo(
                    new Point((Int32)(input[tmp].Location.X * zoomRate), (Int32)(input[tmp].Location.Y * zoomRate)),
                    input[tmp].Text,
                    input[tmp].Id
                );
            }
        }

        /// <summary>
        /// Draws the larger image at full size, then the smaller one with contrast and opacity
        /// applied, warped by the S/N pairs onto a canvas of imageSize. The contrast follows the
        /// project, not the role: when the second image is larger, it gets
        /// secondImageContrastValue. The nested using blocks dispose every intermediate image.
        /// </summary>
        private void DrawImage(Graphics g, Size imageSize, Image big, List<PointF> bigPnts, Image small, List<PointF> smallPnts)
        {
            if (this.isFstBig)
            {
                using (Image fstImage = big.AdjustContrast(this.firstImageContrastValue))
                {
                    using (Image sndImage = small.AdjustContrast(this.secondImageContrastValue))
                    {
                        using (Image image = sndImage.AdjustOpacity(this.imageOpacityValue))
                        {
                            g.DrawImage(fstImage, 0, 0, big.Width, big.Height);

                            using (Image affineImage = ImageAffineTransform.Affine(imageSize, image, bigPnts, smallPnts))
                            {
                                g.DrawImage(affineImage, 0, 0, affineImage.Width, affineImage.Height);
                            }
                        }


                    }
                }
            }
            else
            {
                using (Image sndImage = big.AdjustContrast(this.secondImageContrastValue))
                {
                    using (Image fstImage = small.AdjustContrast(this.firstImageContrastValue))
                    {
                        using (Image image = fstImage.AdjustOpacity(this.imageOpacityValue))
                        {
                            g.DrawImage(sndImage, 0, 0, big.Width, big.Height);

                            using (Image affineImage = ImageAffineTransform.Affine(imageSize, image, bigPnts, smallPnts))
                            {
                                g.DrawImage(affineImage, 0, 0, affineImage.Width, affineImage.Height);
                            }
                        }


                    }
                }
            }
        }

        /// <summary>
        /// Draws a marker and a label for each point. When isAffine is set, the point is mapped
        /// with the larger image's anchors passed first, the same order DrawImage uses, so markers
        /// follow the warped image; the results are truncated to whole pixels.
        /// </summary>
        private void DrawCephPoint(Graphics g, List<CephPointInfo> cephPnts, List<PointF> bsPnt, List<PointF> matchPnts, Color color, Boolean isAffine, Boolean isOffset, Boolean isPrint = false)
        {
            foreach (CephPointInfo cephPnt in cephPnts)
            {
                Point location = new Point(cephPnt.Location.X, cephPnt.Location.Y);

                if (isAffine)
                {
                    PointF tmp;
                    if (this.isFstBig)
                    {
                        tmp = ImageAffineTransform.AffinePnts(bsPnt, matchPnts, new PointF(location.X, location.Y));
                    }
                    else
                    {
                        tmp = ImageAffineTransform.AffinePnts(matchPnts, bsPnt, new PointF(location.X, location.Y));
                    }

                    location = new Point((Int32)tmp.X, (Int32)tmp.Y);
                }

                DrawPoint(g, location, color, isAffine, isPrint);
                DrawText(g, location, cephPnt.Text, color, isOffset);
            }
        }

        /// <summary>
        /// Draws each of the five cephLines whose two endpoints both exist in cephPnts, skipping a
        /// line when either endpoint is missing. SingleOrDefault throws if two points share an Id.
        /// The label sits at the integer midpoint, so (100, 40) and (201, 60) give (150, 50).
        /// </summary>
        private void DrawOutline(Graphics g, List<CephPointInfo> cephPnts, List<PointF> bsPnt, List<PointF> matchPnts, Color color, Boolean isAffine, Boolean isOffset, Boolean isPrint = false)
        {
            foreach(Tuple<string, string, string> line in this.cephLines)
            {
                CephPointInfo cephPnt_fst = cephPnts.SingleOrDefault(r => r.Id == line.Item1);
                CephPointInfo cephPnt_snd = cephPnts.SingleOrDefault(r => r.Id == line.Item2);

                if (cephPnt_fst != null && cephPnt_snd != null)
                {
                    Point locationFst = new Point(cephPnt_fst.Location.X, cephPnt_fst.Location.Y);
                    Point locationSnd = new Point(cephPnt_snd.Location.X, cephPnt_snd.Location.Y);

                    if (isAffine)
                    {
                        PointF tmp_fst;
                        PointF tmp_snd;
                        if (this.isFstBig)
                        {
                            tmp_fst = ImageAffineTransform.AffinePnts(bsPnt, matchPnts, new PointF(cephPnt_fst.Location.X, cephPnt_fst.Location.Y));
                            tmp_snd = ImageAffineTransform.AffinePnts(bsPnt, matchPnts, new PointF(cephPnt_snd.Location.X, cephPnt_snd.Location.Y));
                        }
                        else
                        {
                            tmp_fst = ImageAffineTransform.AffinePnts(matchPnts, bsPnt, new PointF(cephPnt_fst.Location.X, cephPnt_fst.Location.Y));
                            tmp_snd = ImageAffineTransform.AffinePnts(matchPnts, bsPnt, new PointF(cephPnt_snd.Location.X, cephPnt_snd.Location.Y));
                        }

                        locationFst = new Point((Int32)tmp_fst.X, (Int32)tmp_fst.Y);
                        locationSnd = new Point((Int32)tmp_snd.X, (Int32)tmp_snd.Y);
                    }

                    Point midPnt = new Point((locationFst.X + locationSnd.X) / 2, (locationFst.Y + locationSnd.Y) / 2);

                    Boolean changePenStyle = false;
                    // The dashed style marks the transformed project only in print; on screen both
                    // projects use solid lines.
                    if (isPrint & isAffine)
                    {
                        changePenStyle = true;
                    }

                    DrawLine(g, locationFst, locationSnd, color, changePenStyle);
                    DrawText(g, midPnt, line.Item3, color, isOffset);
                }
            }
        }


        /// <summary>
        /// In print with isAffine set, this draws a 25 percent hatched fill at
        /// POINT_DIAMETER_PRINT. Every other case draws a solid disc of POINT_DIAMETER whose corner
        /// is offset by 7 / 2 = 3 pixels.
        /// </summary>
        private void DrawPoint(Graphics g, Point location, Color color, Boolean isAffine, Boolean isPrint = false)
        {
            Rectangle rect;
            if (isPrint & isAffine)
            {
                using (Brush brush = new HatchBrush(HatchStyle.Percent25, color, Color.Transparent))
                {
                    rect = new Rectangle(new Point(location.X - POINT_DIAMETER / 2, location.Y - POINT_DIAMETER / 2), new Size(POINT_DIAMETER_PRINT, POINT_DIAMETER_PRINT));
                    g.FillEllipse(brush, rect);
                }
            }
            else
            {
                using (Brush brush = new SolidBrush(color))
                {
                    rect = new Rectangle(new Point(location.X - POINT_DIAMETER / 2, location.Y - POINT_DIAMETER / 2), new Size(POINT_DIAMETER, POINT_DIAMETER));
                    g.FillEllipse(brush, rect);
                }
            }
        }

        /// <summary>
        /// Places the label above the point: the top is location.Y minus 10 minus the measured
        /// height plus one, so the text's bottom sits 10 pixels above the point. Example: a height
        /// of 16.3 becomes 17, giving a top at Y - 27. The left edge is 10 px right of the point,
        /// or 10 px left when isOffset; only the rectangle's location reaches DrawString. A Font is
        /// created and disposed on every call.
        /// </summary>
        private void DrawText(Graphics g, Point location, String text, Color color, Boolean isOffset)
        {
            using (Font font = new Font(TEXT_FONT_NAME, TEXT_FONT_SIZE, FontStyle.Regular))
            {
                SizeF textSize = g.MeasureString(text, font);
                Size size = new Size((Int32)textSize.Width + 1, (Int32)textSize.Height + 1);
                Rectangle rect = new Rectangle(new Point(location.X + TEXT_OFFSET.Width, location.Y - TEXT_OFFSET.Height - size.Height), size);
                if (isOffset)
                {
                    rect = new Rectangle(new Point(location.X - TEXT_OFFSET.Width, location.Y - TEXT_OFFSET.Height - size.Height), size);
                }
                using (Brush brush = new SolidBrush(color))
                {
                    g.DrawString(text, font, brush, rect.Location);
                }
            }
        }

        private void DrawLine(Graphics g, Point ptBgn, Point ptEnd, Color color, Boolean changePenStyle = false)
        {
            using (var pen = new Pen(color, LINE_WIDTH))
            {
                if (changePenStyle)
                {
                    pen.DashStyle = DashStyle.Dash;
                }
                g.DrawLine(pen, ptBgn, ptEnd);
            }
        }

        /// <summary>
        /// Draws a four-row key at five sixths of the image width and height, with rows 1.5 text
        /// heights apart: a solid point, a hatched point, a solid line and a dashed line, each
        /// followed by its label. The size measured from the first label is reused for all four
        /// rectangles, but only their locations reach DrawString.
        /// </summary>
        private void DrawLegend(Graphics g, Image img, Color color)
        {
            string fstPnt = "治疗前-点";
            string sndPnt = "治疗后-点";
            string fstLn = "治疗前-面";
            string sndLn = "治疗后-面";
            int distance = 25;

            using (Font font = new Font(TEXT_FONT_NAME, 10f, FontStyle.Regular))
            {
                SizeF textSize = g.MeasureString(fstPnt, font);
                Size size = new Size((Int32)textSize.Width + 1, (Int32)textSize.Height + 1);

                Point fstPntLoc = new Point(img.Width * 5 / 6, img.Height * 5 / 6);
                DrawPoint(g, fstPntLoc, color, false, true);

                Point sndPntLoc = new Point(fstPntLoc.X, (Int32)(fstPntLoc.Y + textSize.Height * 1.5));
                DrawPoint(g, sndPntLoc, color, true, true);

                // The line samples start 20 px left of the point column and run 25 px to the
                // right.
                Point fstLnBgn = new Point(sndPntLoc.X - 20, (Int32)(sndPntLoc.Y + textSize.Height * 1.5));
                Point sndLnBgn = new Point(fstLnBgn.X, (Int32)(fstLnBgn.Y + textSize.Height * 1.5));
                using (Pen pen = new Pen(color, LINE_WIDTH))
                {
                    g.DrawLine(pen, fstLnBgn, new Point(fstLnBgn.X + distance, fstLnBgn.Y));
                    // Switching the same pen to dashed after the first line produces the solid and
                    // dashed pair.
                    pen.DashStyle = DashStyle.Dash;
                    g.DrawLine(pen, sndLnBgn, new Point(sndLnBgn.X + distance, sndLnBgn.Y));
                }


                using (Brush brush = new SolidBrush(color))
                {
                    Point fstPntTextLoc = new Point(fstPntLoc.X + POINT_DIAMETER, fstPntLoc.Y - 5);
                    Rectangle rect1 = new Rectangle(fstPntTextLoc.X, fstPntTextLoc.Y, size.Width, size.Height);
                    g.DrawString(fstPnt, font, brush, rect1.Location);

                    Point sndPntTextLoc = new Point(sndPntLoc.X + POINT_DIAMETER_PRINT, sndPntLoc.Y - 5);
                    Rectangle rect2 = new Rectangle(sndPntTextLoc.X, sndPntTextLoc.Y, size.Width, size.Height);
                    g.DrawString(sndPnt, font, brush, rect2.Location);

                    Point fstLnTextLoc = new Point(fstLnBgn.X + distance + 2, fstLnBgn.Y - 5);
                    Rectangle rect3 = new Rectangle(fstLnTextLoc.X, fstLnTextLoc.Y, size.Width, size.Height);
                    g.DrawString(fstLn, font, brush, rect3.Location);

                    Point sndLnTextLoc = new Point(sndLnBgn.X + distance + 2, sndLnBgn.Y - 5);
                    Rectangle rect4 = new Rectangle(sndLnTextLoc.X, sndLnTextLoc.Y, size.Width, size.Height);
                    g.DrawString(sndLn, font, brush, rect4.Location);
                }
            }
        }
        #endregion
    }
}
