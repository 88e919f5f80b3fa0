/*
 * Finds the installed System.Drawing encoder and builds the encoder parameters for a library
 * ImageFormat, after converting it with ToImageFormat in both cases.
 */
using System.Drawing.Imaging;

namespace Tordavia.FCM.FaceDetection.Images
{
    internal static class ImageMetadata
    {
        internal static ImageCodecInfo GetImageFormatEncoder(ImageFormat format)
        {
            var imageFormat = format.ToImageFormat();
            ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();

            // An encoder is matched when its FormatID equals the format's Guid, and null is
            // returned when no installed encoder matches.
            foreach (ImageCodecInfo codec in codecs)
            {
                if (codec.FormatID == imageFormat.Guid)
                {
                    return codec;
                }
            }
            return null;
        }

        internal static EncoderParameters GetEncoderParameters(ImageFormat format, ImageQuality quality)
        {
            var imageFormat = format.ToImageFormat();
            long qualityLevel = quality.ToLong();
            // Only a Jpeg format gets parameters; any other result returns null.
            if (imageFormat == System.Drawing.Imaging.ImageFormat.Jpeg)
            {
                var encoder = Encoder.Quality;
                // There is a single parameter slot holding Encoder.Quality set to the enum's
                // numeric value, so a quality member valued 90 gives 90L. Callers dispose the
                // returned object.
                var encoderParameters = new EncoderParameters(1);
                var encoderParameter = new EncoderParameter(encoder, qualityLevel);
                encoderParameters.Param[0] = encoderParameter;
                return encoderParameters;
            }
            return null;
        }
    }
}
