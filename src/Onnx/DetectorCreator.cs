/*
 * Builds a detector that uses the 320 by 240 model settings of SettingsSmall.
 */
namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal class DetectorCreator
    {
        internal static IDetector Get() => new Detector(new SettingsSmall());
    }
}
