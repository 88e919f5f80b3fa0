/*
 * Checks face boxes one at a time, with Reset to start a new sequence.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public interface IStabilityValidator
    {
        ErrorCode? Validate(Result.BBox bbox);
        void Reset();
    }
}
