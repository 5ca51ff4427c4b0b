/*
 * Keeps a preview image in step with the selected relationship measurements. The constructor and
 * every assignment to SelectedItems rebuild the image, and UpdateImage tells subscribers when it
 * changes. Rebuilding gathers the distinct points of the selected relationships and places each
 * one at its stored sample location. It then paints them over a base image, using a painter taken
 * from the main container.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Microsoft.Practices.Unity;
using TelsaDex.App;
using TelsaDex.BLL.RelationshipMeta;
using TelsaDex.Model;

namespace TelsaDex.BLL
{
    internal class CustomPrototypeContext : ICustomPrototypeContext
    {
        public event EventHandler UpdateImage;

        private IList<IRelationshipMetaSummary> selectedItems;

        /// <summary>
        /// Both arguments are required. The constructor renders at once, so Image is already set
        /// before any caller reads it.
        /// </summary>
        public CustomPrototypeContext(IEnumerable<IRelationshipMeta> relationships, IList<IRelationshipMetaSummary> selectedItems)
        {
            if (relationships == null) throw new ArgumentNullException(nameof(relationships));
            if (selectedItems == null) throw new ArgumentNullException(nameof(selectedItems));

            this.Relationships = relationships;
            this.selectedItems = selectedItems;

            this.Update();
        }

        public System.Drawing.Image Image { get; private set; }

        public IEnumerable<IRelationshipMetaSummary> Relationships { get; private set; }

        public IList<IRelationshipMetaSummary> SelectedItems
        {
            get { return this.selectedItems; }
            // Assigning a list, even the same one, triggers a full repaint and an UpdateImage
            // event. Changing the list's contents in place does neither.
            set
            {
                this.selectedItems = value;
                Update();
            }
        }

        /// <summary>
        /// The setting is valid only when at least one item is selected. When it is not, the second
        /// element carries the message to show.
        /// </summary>
        public Tuple<bool, string> IsValidSetting(IList<IRelationshipMetaSummary> selectedItem)
        {
            if (selectedItem.Count > 0)
            {
                return new Tuple<bool, string>(true, string.Empty);
            }

            return new Tuple<bool, string>(false, "请至少选择1个指标用于测量。");
        }

        private void Update()
        {
            var oldImage = this.Image;

            var points = new List<ICephPoint>();
            // Each selected item is cast to IRelationshipMeta to reach its Points.
            foreach (var relationship in this.selectedItems.Cast<IRelationshipMeta>())
            {
                foreach (var pointMeta in relationship.Points)
                {
                    // Points are keyed by Id, so a point shared by several relationships is built
                    // only once, from the first relationship that lists it. For example, two
                    // relationships that both use point 5 yield a single point 5.
                    if (points.Where(r => r.Id == pointMeta.Id).Count() <= 0)
                    {
                        var point = TelsaDexApp.GetMainContainer().Resolve<ICephPoint>();

                        point.Id = pointMeta.Id;
                        point.PointMeta = pointMeta;

                        // Single throws unless exactly one sample location has this Id.
                        var dataPoint = CustomPrototypeDataMeta.SamplePointLocation.Single(r => r.Key == pointMeta.Id).Value;

                        var xQuantity = Common.PhysicalQuantity.QuantityFactory.NewQuantityWithUnitPoint(Util.Widget.GuidExtension.To32DigitsString(Guid.NewGuid()));
                        xQuantity.Value.X = dataPoint.X;
                        var yQuantity = Common.PhysicalQuantity.QuantityFactory.NewQuantityWithUnitPoint(Util.Widget.GuidExtension.To32DigitsString(Guid.NewGuid()));
                        yQuantity.Value.X = dataPoint.Y;
                        var location = TelsaDexApp.GetMainContainer().Resolve<IPhysical2DPoint>();
                        location.Id = point.Id;
                        location.X = xQuantity;
                        location.Y = yQuantity;

                        point.Location = location;

                        points.Add(point);
                    }
                }
            }

            var dataPainter = TelsaDexApp.GetMainContainer().Resolve<ICustomPrototypeDataPainter>();
            var image = dataPainter.PaintSampleData(CustomPrototypeDataMeta.BaseImage, points);

            // The previous image is disposed only after the new one is painted. It is replaced
            // before listeners are told.
            oldImage?.Dispose();
            this.Image = image;

            if (UpdateImage != null) UpdateImage(this, EventArgs.Empty);
        }
    }
}
