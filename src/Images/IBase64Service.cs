/*
 * Encodes an image as a Base64 string at a chosen quality level.
 */
using System.Drawing;

namespace Tordavia.FCM.FaceDetection.Images
{
    public interface IBase64Service
    {
        string Encode(Image image, ImageQuality quality);
    }
}
