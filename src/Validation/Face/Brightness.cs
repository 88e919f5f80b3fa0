/*
 * Rejects a frame whose tight face crop is too dark or too bright, measured as the average of the
 * crop's per-channel means.
 */
using System.Drawing;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using Tordavia.FCM.FaceDetection.Result;

namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class Brightness : IFaceValidator
    {
        float _lowThreshold;
        float _highThreshold;

        public Brightness(float lowThreshold, float HighThreshold)
        {
            _lowThreshold = lowThreshold;
            _highThreshold = HighThreshold;
        }

        public ErrorCode? Validate(FaceValidationArgs args)
        {
            double brightness;
            using (var bitmap = new Bitmap(args.FaceImage))
            using (var mat = BitmapConverter.ToMat(bitmap))
            {
                // Example: channel means 40, 50 and 60 average to 50, which is at the default low
                // bound and returns BrightnessTooLow.
                brightness = (mat.Mean()[0] + mat.Mean()[1] + mat.Mean()[2]) / 3; 
            }
            if (brightness <= _lowThreshold)
            {
                return ErrorCode.BrightnessTooLow;
            }
            if (brightness >= _highThreshold)
            {
                return ErrorCode.BrightnessTooHigh;
            }

            return null;
        }
    }
}
