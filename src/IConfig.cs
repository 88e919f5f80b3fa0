/*
 * Read-only tuning values for detection, cropping, validation, stability checks and output
 * quality. Every member is a getter, so a caller only reads them. The cropping margin is a
 * fraction, and the face size limits are relative values.
 */
using Tordavia.FCM.FaceDetection.Images;

namespace Tordavia.FCM.FaceDetection
{
    public interface IConfig
    {
        FaceConfidenceThreshold ProbabilityThreshold { get; }
        float CroppingRelativeMargin { get; }
        float GrayScaleThreshold { get; }
        int MultiFaceAreaThreshold { get; }
        float FaceOverlapingThreshold { get; }
        float LowBrightnessThreshold { get; }
        float HighBrightnessThreshold { get; }
        int MinMainFaceArea { get; }
        float MinRelativeAreaAroundFace { get; }
        ImageQuality OutputQuality { get; }
        int NumberStableFrames { get; }
        float StabilityConfidenceThreshold { get; }
        float MinFaceRelativeSize { get; }
        float MaxFaceRelativeSize { get; }
    }
}
