/*
 * Checks output through OutputValidationArgs and returns a nullable ErrorCode.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Output
{
    public interface IOutputValidator
    {
        ErrorCode? Validate(OutputValidationArgs args);
    }
}
