using System.Drawing;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace Tordavia.FCM.FaceDetection.Validation.Image
{
    /// <summary>
    /// Treats an image as grayscale when its mean HSV saturation is below the threshold.
    /// </summary>
    public class GrayScale : IImageValidator
    {
        private float _threshold;

        public GrayScale(float threshold)
        {
            _threshold = threshold;
        }

        public ErrorCode? Validate(System.Drawing.Image image)
        {
            var mat = BitmapConverter.ToMat(new Bitmap(image));
            var destination = new Mat();
            // Channel 1 of the HSV result is saturation; grayscale pixels have saturation near
            // zero whichever channel order is used.
            Cv2.CvtColor(mat, destination, ColorConversionCodes.RGB2HSV);
            var mean = destination.Mean().Val1;
            if (mean < _threshold)
            {
                return ErrorCode.GrayScale;
            }

            return null;
        }
    }
}
