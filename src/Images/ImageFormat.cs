/*
 * Internal list of image formats, with JPEG as its only member.
 */
namespace Tordavia.FCM.FaceDetection.Images
{
    internal enum ImageFormat
    {
        JPEG
    }
}
