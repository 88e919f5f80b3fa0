/*
 * Named confidence levels, from VeryLow to High, used as the detection probability threshold.
 */
namespace Tordavia.FCM.FaceDetection
{
    public enum FaceConfidenceThreshold
    {
        VeryLow,
        Low,
        Medium,
        High
    }
}
