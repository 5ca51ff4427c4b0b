/*
 * Holds one base image and a fixed table that maps id strings to Point coordinates, both loaded
 * once in the static constructor and exposed through read-only properties. Both properties return
 * the same shared objects on every access.
 */
using System.Collections.Generic;
using System.Drawing;

namespace TelsaDex.BLL.RelationshipMeta
{
    internal static class CustomPrototypeDataMeta
    {
        private static Image baseImage;
        /// <summary>
        /// Each id must be unique, because Dictionary.Add throws ArgumentException on a duplicate
        /// key, and here that would fail the static constructor.
        /// </summary>
        private static Dictionary<string, Point> pointLocations = new Dictionary<string, Point>();

        /// <summary>
        /// Runs once, on first use of the type. The image path is relative to the program's
        /// folder. If loading throws, every later access to this type throws
        /// TypeInitializationException.
        /// </summary>
        static CustomPrototypeDataMeta()
        {
            // Image.FromFile keeps the file open for as long as the Image object lives.
            baseImage = Image.FromFile(Util.PathHelper.GetAppPath(@"RelationshipMeta\baseImage.jpg"));

            pointLocations.Add("048D5FBEEF2040E382EAB4D6B43C5BCB", new Point(69, 288));
            pointLocations.Add("0E41EB1C311C4711AA15792C66780968", new Point(246, 467));
            pointLocations.Add("1D5CB3093065472389E97FDB5668D0BF", new Point(245, 437));
            pointLocations.Add("2938D04F64704C38B7FC94659CDD5D07", new Point(116, 237));
            pointLocations.Add("2C222A3B7EC64DE3B37046A5A952C4FB", new Point(224, 482));
            pointLocations.Add("58181757B116485BBF484A2720FD447E", new Point(244, 427));
            pointLocations.Add("64D99C22B37B4BD98E883088EDF05B72", new Point(280, 403));
            pointLocations.Add("68CB33DAD61D43A2B077559249531151", new Point(268, 233));
            pointLocations.Add("903FA5246C554DF5BCACDA74A487B9CA", new Point(257, 349));
            pointLocations.Add("A2CC5D51B90C4FAA8D5DF84E74C1C380", new Point(255, 395));
            pointLocations.Add("AF9532B9C4674B8EB120FA445F8BD836", new Point(106, 426));
            pointLocations.Add("B5A2DADD2BED47F989F7C1F2423238EE", new Point(252, 286));
            pointLocations.Add("BF882E2A8BF1461F8E12BA8CBA64E5E9", new Point(241, 478));
            pointLocations.Add("C04116E838EC49B7913CC61A02491ED1", new Point(258, 353));
            pointLocations.Add("4A27CECFE1104B35A03AB244FD98D6CC", new Point(87, 416));
            pointLocations.Add("6E70AC7576A843DDA67F050802C0C911", new Point(167, 332));
            pointLocations.Add("74D5FC9BD1B04AB096423C3B8DDD5CCE", new Point(272, 463));
            pointLocations.Add("82204F405E0745AC8F5FED48E54C7FD4", new Point(304, 392));
            pointLocations.Add("905622DEAA2B4556B39D1687A247E2D2", new Point(289, 418));
            pointLocations.Add("B8A208A0E3CD4C43BE75C368ED08CD34", new Point(295, 358));
            pointLocations.Add("C3DD80BF06094D62A88C46F708F314FF", new Point(87, 299));
            pointLocations.Add("CA5CE55A4EB14F41BD7587A0DB456101", new Point(281, 342));
        }

        /// <summary>
        /// Returns the shared dictionary itself, not a copy, so any change a caller makes is seen
        /// by every later reader.
        /// </summary>
        public static Dictionary<string, Point> SamplePointLocation
        {
            get
            {
                return pointLocations;
            }
        }

        /// <summary>
        /// Returns the same Image instance each time. Disposing it would break every other user of
        /// this property.
        /// </summary>
        public static Image BaseImage
        {
            get
            {
                return baseImage;
            }
        }
    }
}
