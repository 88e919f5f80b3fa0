/*
 * Holds the fallback tuning values for face detection, each set once in the constructor. The
 * public virtual properties can be overridden through an IConfig. The internal ones are always
 * read by the factory from its own static DefaultConfig, never from the config passed in, so
 * callers cannot change IoU, image size or payload limits.
 */
using Tordavia.FCM.FaceDetection.Images;

namespace Tordavia.FCM.FaceDetection
{
    /// <summary>
    /// Default settings used when no config is passed to the factory. Validate() is the
    /// ConfigExtension extension method on IConfig, not shown here.
    /// </summary>
    public class DefaultConfig : IConfig
    {
        public DefaultConfig()
        {
            ProbabilityThreshold = FaceConfidenceThreshold.Medium;
            IouThreshold = 0.5f;
            CroppingRelativeMargin = 0.5f;
            MultiFaceAreaThreshold = 200;
            FaceOverlapingThreshold = 0.3f;
            // Brightness compares these against the mean of the face crop's three channel means,
            // and both bounds are inclusive: a mean of exactly 50 is rejected as too dark.
            LowBrightnessThreshold = 50.0f; // from 1 to 255
            HighBrightnessThreshold = 200.0f; // from 1 to 255
            // A pixel area for the selected face box; for example, a 200x200 box is exactly 40000
            // and passes.
            MinMainFaceArea = 40000;
            // Ratio of face box area to frame area; in a 1000x1000 frame the box must cover 5000
            // to 200000 pixels.
            MinFaceRelativeSize = 0.005f;
            MaxFaceRelativeSize = 0.2f;
            MinRelativeAreaAroundFace = 0.15f;
            // 62500 is 250x250. The area ceiling is below 2000x2000 (4,000,000), so a frame can
            // pass both side limits and still fail on area.
            MinImageArea = 62500;
            MaxImageArea = 2100000;
            MinImageWidth = 250;
            MaxImageWidth = 2000;
            MinImageHeight = 250;
            MaxImageHeight = 2000;
            OutputQuality = ImageQuality.High;
            // Bounds in decoded bytes of the base64 output, as computed by Payload.
            MinPayloadSize = 25000;
            MaxPayloadSize = 700000;
            // With 1, the first frame after a reset already passes stability, because an empty
            // history always counts as the same face.
            NumberStableFrames = 1;
            StabilityConfidenceThreshold = 0.9f;
            GrayScaleThreshold = 23.0f; // saturation
        }

        public virtual FaceConfidenceThreshold ProbabilityThreshold { get; set; }
        public virtual float CroppingRelativeMargin { get; set; }
        public virtual float GrayScaleThreshold { get; set; }
        public virtual int MultiFaceAreaThreshold { get; set; }
        public virtual float FaceOverlapingThreshold { get; set; }
        public virtual float LowBrightnessThreshold { get; set; }
        public virtual float HighBrightnessThreshold { get; set; }
        public virtual int MinMainFaceArea { get; set; }
        public virtual float MinRelativeAreaAroundFace { get; set; }
        public virtual ImageQuality OutputQuality { get; set; }
        public virtual int NumberStableFrames { get; set; }
        public virtual float StabilityConfidenceThreshold { get; set; }
        public virtual float MinFaceRelativeSize { get; set; }
        public virtual float MaxFaceRelativeSize { get; set; }
        internal float IouThreshold { get; set; }
        internal int MinImageArea { get; set; }
        internal int MaxImageArea { get; set; }
        internal int MinImageWidth { get; set; }
        internal int MaxImageWidth { get; set; }
        internal int MinImageHeight { get; set; }
        internal int MaxImageHeight { get; set; }
        internal int MinPayloadSize { get; set; }
        internal int MaxPayloadSize { get; set; }
    }
}
