/*
 * Undoable editor commands for placing a ceph point, moving a ceph point and moving an outline
 * assist point. Each stores what Execute needs to repeat the action and what UnExecute needs to
 * reverse it. The first two route through the context, while the profile-point command writes the
 * point's coordinates directly.
 */
using TelsaDex.Model;
using System;
using System.Drawing;
using System.Linq;

namespace TelsaDex.ViewModelImpl.Controler.Main {
    /// <summary>
    /// Undo deletes by meta id rather than by the id of the point that was created.
    /// </summary>
    class CommandAddPoint : ICommand {
        IContext context;
        Point location;
        string pointMetaId;
        public bool IsSupportUnExecute { get; } = true;
        private bool isAddProfile;
        private bool isFlip;

        public CommandAddPoint(IContext context, Point location, string pointMetaId, bool isAddProfile,bool isFlip) {
            if (context == null) {
                throw new ArgumentNullException(nameof(context));
            }
            // An empty meta id is rejected as well as null.
            if (string.IsNullOrEmpty(pointMetaId)) {
                throw new ArgumentNullException(nameof(pointMetaId));
            }
            this.context = context;
            this.location = location;
            this.pointMetaId = pointMetaId;
            this.isAddProfile = isAddProfile;
            this.isFlip = isFlip;
        }

        public void Execute() {
            context.AddCephPoint(location, pointMetaId, isAddProfile,isFlip);
        }

        public void UnExecute() {
            context.DelCephPoint(pointMetaId);
        }
    }
    /// <summary>
    /// Keeps both ends of a drag, so Execute applies the final location and UnExecute restores the
    /// start. The point is looked up again by meta id on each call rather than held.
    /// </summary>
    class CommandMovePoint : ICommand {
        IContext context;
        string cephPointMetaId;
        Point locationBeforeDrag;
        Point lastLocation;
        public bool IsSupportUnExecute { get; } = true;

        public CommandMovePoint(IContext context, string cephPointMetaId, Point locationBeforeDrag, Point lastLocation) {
            if (context == null) {
                throw new ArgumentNullException(nameof(context));
            }
            if (string.IsNullOrEmpty(cephPointMetaId)) {
                throw new ArgumentNullException("cephPointId");
            }
            this.context = context;
            this.cephPointMetaId = cephPointMetaId;
            this.locationBeforeDrag = locationBeforeDrag;
            this.lastLocation = lastLocation;
        }

        public void Execute() {
            // Moves through the context, as a drag does, so the results are recalculated. An
            // unknown meta id gives null here, and the next line throws.
            var point = context.CurProject.Points.FirstOrDefault(r => r.PointMeta.Id == cephPointMetaId);
            context.MoveCephPoint(point.Id, lastLocation);
        }

        public void UnExecute() {
            // Same lookup as Execute; a point removed since then makes this throw.
            var point = context.CurProject.Points.FirstOrDefault(r => r.PointMeta.Id == cephPointMetaId);
            context.MoveCephPoint(point.Id, locationBeforeDrag);
        }
    }


    /// <summary>
    /// Addressed by the assist point's own Id. Coordinates are written straight into the point's
    /// location without going through the context, with Y going into the X member of
    /// Location.Y.Value as elsewhere.
    /// </summary>
    class CommandMoveProfilePoint : ICommand {
        IContext context;
        string profilePointId;
        Point locationBeforeDrag;
        Point lastLocation;
        public bool IsSupportUnExecute { get; } = true;

        public CommandMoveProfilePoint(IContext context, string profilePointId, Point locationBeforeDrag, Point lastLocation) {
            if (context == null) {
                throw new ArgumentNullException(nameof(context));
            }
            if (string.IsNullOrEmpty(profilePointId)) {
                throw new ArgumentNullException("cephPointId");
            }
            this.context = context;
            this.profilePointId = profilePointId;
            this.locationBeforeDrag = locationBeforeDrag;
            this.lastLocation = lastLocation;
        }

        public void Execute() {
            var point = FindAssistPoint(profilePointId);
            point.Location.X.Value.X = lastLocation.X;
            point.Location.Y.Value.X = lastLocation.Y;
        }

        public void UnExecute() {
            var point = FindAssistPoint(profilePointId);
            point.Location.X.Value.X = locationBeforeDrag.X;
            point.Location.Y.Value.X = locationBeforeDrag.Y;
        }

        /// <summary>
        /// Searches every profile in order and returns the first assist point with this id, or
        /// null, which makes Execute and UnExecute throw.
        /// </summary>
        IAssistPoint FindAssistPoint(string id) {
            foreach (var profile in context.CurProject.Profiles) {
                foreach (var assistPoint in profile.AssistPoints) {
                    if (assistPoint.Id == id) {
                        return assistPoint;
                    }
                }
            }
            return null;
        }
    }
}
