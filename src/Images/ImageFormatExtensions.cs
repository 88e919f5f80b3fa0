/*
 * Maps the library's own ImageFormat to a System.Drawing format; every value maps to Jpeg.
 */
using System.Drawing.Imaging;

namespace Tordavia.FCM.FaceDetection.Images
{
    internal static class ImageFormatExtensions
    {
        internal static System.Drawing.Imaging.ImageFormat ToImageFormat(this ImageFormat format)
        {
            return System.Drawing.Imaging.ImageFormat.Jpeg;
        }
    }
}
