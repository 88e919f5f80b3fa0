/*
 * Rejects a whole frame whose mean saturation is below a threshold, treating it as grayscale.
 */
using System.Drawing;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace Tordavia.FCM.FaceDetection.Validation.Image
{
    public class GrayScale : IImageValidator
    {
        private float _threshold;

        public GrayScale(float threshold)
        {
            _threshold = threshold;
        }

        public ErrorCode? Validate(System.Drawing.Image image)
        {
            double mean;
            using (var bitmap = new Bitmap(image))
            using (var mat = BitmapConverter.ToMat(bitmap))
            using (var destination = new Mat())
            {
                // Val1 is the second HSV channel, saturation, which depends only on the largest
                // and smallest channel values, so channel order does not change it.
                Cv2.CvtColor(mat, destination, ColorConversionCodes.RGB2HSV);
                mean = destination.Mean().Val1;
            }
            // Example: a mean saturation of 20 is below the default 23, so GrayScale is returned.
            if (mean < _threshold)
            {
                return ErrorCode.GrayScale;
            }

            return null;
        }
    }
}
