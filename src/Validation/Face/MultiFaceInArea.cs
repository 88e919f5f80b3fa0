/*
 * Reports MultiFace when another face large enough to matter overlaps the result area too much.
 */
using System.Linq;

namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class MultiFaceInArea : IFaceValidator
    {
        private float _overlappingThreshold;
        private int _multiFaceAreaThreshold;

        public MultiFaceInArea(int multiFaceAreaThreshold, float overlappingThreshold)
        {
            _multiFaceAreaThreshold = multiFaceAreaThreshold;
            _overlappingThreshold = overlappingThreshold;
        }

        public ErrorCode? Validate(FaceValidationArgs args)
        {
            var otherFaces = args.OtherFaces;
            var faceArea = args.ResultFaceArea;
            // Only boxes with area above the threshold are checked; with the default 200, a 10x15
            // box is ignored.
            foreach (var other in otherFaces.Where(f => f.Width * f.Height > _multiFaceAreaThreshold))
            {
                // A copy is taken because Intersect changes the rectangle it is called on; a
                // disjoint pair leaves it empty.
                var intersect = new System.Drawing.Rectangle(faceArea.Location, faceArea.Size);
                intersect.Intersect(other.Rectangle);
                var overlappingArea = (float)intersect.Width * intersect.Height;
                var otherArea = (float)other.Width * other.Height;
                // Overlap is measured against the other face's own area. Example: a 100x100 face
                // with a 40x100 strip inside the area gives 4000 / 10000 = 0.4, above the default
                // 0.3, so MultiFace is returned.
                var overlap = overlappingArea <= 0 ? 0 : overlappingArea / otherArea;
                if (overlap > _overlappingThreshold)
                {
                    return ErrorCode.MultiFace;
                }
            }

            return null;
        }
    }
}
