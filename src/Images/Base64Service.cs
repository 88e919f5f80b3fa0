/*
 * Encodes an image as a Base64 string of JPEG bytes at a chosen quality, using the codec and
 * encoder parameters that ImageMetadata looks up.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Tordavia.FCM.FaceDetection.Images
{
    internal class Base64Service : IBase64Service
    {
        private ImageCodecInfo GetEncoder(ImageFormat format)
        {
            return ImageMetadata.GetImageFormatEncoder(format);
        }

        private EncoderParameters GetEncoderParameters(ImageFormat format, ImageQuality quality)
        {
            return ImageMetadata.GetEncoderParameters(format, quality);
        }

        public string Encode(Image image, ImageQuality quality)
        {
            // JPEG is fixed here, so the quality argument only changes the encoder parameters.
            var encoder = GetEncoder(ImageFormat.JPEG);
            using (var encoderParameters = GetEncoderParameters(ImageFormat.JPEG, quality))
            using (var ms = new MemoryStream())
            {
                // The JPEG is written to an in-memory stream first so its whole byte array can be
                // converted in one call.
                image.Save(ms, encoder, encoderParameters);
                return Convert.ToBase64String(ms.ToArray());
            }
        }
    }
}
