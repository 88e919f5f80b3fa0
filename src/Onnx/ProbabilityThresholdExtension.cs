namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal static class ProbabilityThresholdExtension
    {
        /// <summary>
        /// Maps a confidence level to a model score cutoff; detections must exceed it strictly. Any
        /// value not listed, including Medium, gets 0.95.
        /// </summary>
        internal static float Value(this FaceConfidenceThreshold threshold)
        {
            switch (threshold)
            {
                case FaceConfidenceThreshold.VeryLow:
                    return 0.85f;
                case FaceConfidenceThreshold.Low:
                    return 0.9f;
                case FaceConfidenceThreshold.High:
                    return 0.97f;
                default:
                    return 0.95f;
            }
        }
    }
}
