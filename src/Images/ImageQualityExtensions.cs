/*
 * Converts an ImageQuality enum member to its underlying numeric value as a long.
 */
using System;

namespace Tordavia.FCM.FaceDetection.Images
{
    internal static class ImageQualityExtensions
    {
        internal static long ToLong(this ImageQuality quality)
        {
            return Convert.ToInt64(quality);
        }
    }
}
