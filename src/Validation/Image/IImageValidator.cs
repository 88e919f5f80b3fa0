/*
 * Checks a whole image and returns a nullable ErrorCode.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Image
{
    public interface IImageValidator
    {
        ErrorCode? Validate(System.Drawing.Image image);
    }
}
