/*
 * Checks a face from FaceValidationArgs and returns a nullable ErrorCode.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public interface IFaceValidator
    {
        ErrorCode? Validate(FaceValidationArgs args);
    }
}
