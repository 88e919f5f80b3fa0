/*
 * Rejects a face box whose pixel area is below a fixed minimum.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class MinFaceSize : IFaceValidator
    {
        private int _minBBoxArea;

        public MinFaceSize(int minBBoxArea)
        {
            _minBBoxArea = minBBoxArea;
        }

        public ErrorCode? Validate(FaceValidationArgs args)
        {
            // Example: 190x200 = 38000 is below the default 40000, so FaceTooSmall is returned.
            var bboxArea = args.ResultFaceBBox.Width * args.ResultFaceBBox.Height;
            if (bboxArea < _minBBoxArea)
            {
                return ErrorCode.FaceTooSmall;
            }

            return null;
        }
    }
}
