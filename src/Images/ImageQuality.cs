/*
 * Quality levels, each carried as an explicit integer from 90 to 100.
 */
namespace Tordavia.FCM.FaceDetection.Images
{
    public enum ImageQuality
    {
        High = 100,
        Medium = 96,
        Low = 90
    }
}
