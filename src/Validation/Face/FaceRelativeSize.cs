/*
 * Rejects a face whose box covers too small or too large a share of the whole frame.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class FaceRelativeSize : IFaceValidator
    {
        private float _minBBoxRelativeSize;
        private float _maxBBoxRelativeSize;

        public FaceRelativeSize(float minBBoxRelativeSize, float maxBBoxRelativeSize)
        {
            _minBBoxRelativeSize = minBBoxRelativeSize;
            _maxBBoxRelativeSize = maxBBoxRelativeSize;
        }

        public ErrorCode? Validate(FaceValidationArgs args)
        {
            // Float casts keep the products out of int arithmetic. Example: a 200x200 box in a
            // 1000x800 frame gives 40000 / 800000 = 0.05, inside the default 0.005 to 0.2.
            var bboxArea = (float)args.ResultFaceBBox.Width * args.ResultFaceBBox.Height;
            var imageArea = (float)args.Image.Width * args.Image.Height;
            var relativeSize = bboxArea / imageArea;
            if (relativeSize < _minBBoxRelativeSize)
            {
                return ErrorCode.FaceTooSmall;
            }
            if (relativeSize > _maxBBoxRelativeSize)
            {
                return ErrorCode.FaceTooBig;
            }

            return null;
        }
    }
}
