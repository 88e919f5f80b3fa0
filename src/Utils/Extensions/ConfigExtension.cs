/*
 * Checks an IConfig against fixed inclusive ranges, with one pair of bounds per setting. A value
 * equal to a bound passes, because the checks use strict comparisons. The first value outside its
 * range throws a ConfigurationException. The exception carries the IConfig type, the property's
 * name, a generic message and an ArgumentOutOfRangeException stating the crossed bound.
 */
using Tordavia.FCM.FaceDetection.Exceptions;
using System;

namespace Tordavia.FCM.FaceDetection.Utils.Extensions
{
    public static class ConfigExtension
    {
        /// <summary>
        /// Cropping margin bounds are 0.2 to 1.0. Both 0.2 and 1.0 pass, while 0.19 fails the lower
        /// check.
        /// </summary>
        private static readonly float _minCroppingRelativeMargin = 0.2f;
        private static readonly float _maxCroppingRelativeMargin = 1.0f;

        /// <summary>
        /// Grayscale bounds are 20 to 30, so 30.5 fails only the upper check.
        /// </summary>
        private static readonly float _minGrayScaleThreshold = 20.0f;
        private static readonly float _maxGrayScaleThreshold = 30.0f;

        /// <summary>
        /// Integer bounds for MultiFaceAreaThreshold are 180 to 250, so 179 and 251 are rejected.
        /// </summary>
        private static readonly int _minMultiFaceAreaThreshold = 180;
        private static readonly int _maxMultiFaceAreaThreshold = 250;

        /// <summary>
        /// The overlap threshold must stay between 0.2 and 0.35.
        /// </summary>
        private static readonly float _minFaceOverlapingThreshold = 0.2f;
        private static readonly float _maxFaceOverlapingThreshold = 0.35f;

        /// <summary>
        /// The low band (40 to 60) and the high band (180 to 210) do not overlap. So any accepted
        /// low brightness threshold is below any accepted high one.
        /// </summary>
        private static readonly float _minLowBrightnessThreshold = 40.0f;
        private static readonly float _maxLowBrightnessThreshold = 60.0f;

        private static readonly float _minHighBrightnessThreshold = 180.0f;
        private static readonly float _maxHighBrightnessThreshold = 210.0f;

        /// <summary>
        /// MinRelativeAreaAroundFace must lie between 0.1 and 0.4.
        /// </summary>
        private static readonly float _minMinRelativeAreaAroundFace = 0.1f;
        private static readonly float _maxMinRelativeAreaAroundFace = 0.4f;

        /// <summary>
        /// NumberStableFrames must be between 1 and 12, so zero or a negative count fails the lower
        /// check.
        /// </summary>
        private static readonly int _minNumberStableFrames = 1;
        private static readonly int _maxNumberStableFrames = 12;

        /// <summary>
        /// StabilityConfidenceThreshold must lie between 0.8 and 0.95.
        /// </summary>
        private static readonly float _minStabilityConfidenceThreshold = 0.8f;
        private static readonly float _maxStabilityConfidenceThreshold = 0.95f;

        /// <summary>
        /// MinMainFaceArea must lie between 10000 and 60000, so 40000 passes and 5000 fails.
        /// </summary>
        private static readonly int _minMinMainFaceArea = 10000;
        private static readonly int _maxMinMainFaceArea = 60000;

        /// <summary>
        /// The minimum size range (0.0025 to 0.05) and the maximum size range (0.1 to 0.6) do not
        /// overlap. So any accepted minimum is below any accepted maximum.
        /// </summary>
        private static readonly float _minMinFaceRelativeSize = 0.0025f;
        private static readonly float _maxMinFaceRelativeSize = 0.05f;

        private static readonly float _minMaxFaceRelativeSize = 0.1f;
        private static readonly float _maxMaxFaceRelativeSize = 0.6f;

        /// <summary>
        /// Every failing check throws, so the method returns only when all settings are in range.
        /// With two bad values, the one tested first is reported, e.g. the cropping margin before
        /// the grayscale threshold.
        /// </summary>
        public static void Validate(this IConfig config)
        {
            if (config.CroppingRelativeMargin < _minCroppingRelativeMargin)
                ThrowException(nameof(config.CroppingRelativeMargin), $"The Cropping Relative Margin cannot be lower than {_minCroppingRelativeMargin}");
            if (config.CroppingRelativeMargin > _maxCroppingRelativeMargin)
                ThrowException(nameof(config.CroppingRelativeMargin), $"The Cropping Relative Margin cannot be higher than {_maxCroppingRelativeMargin}");

            if (config.GrayScaleThreshold < _minGrayScaleThreshold)
                ThrowException(nameof(config.GrayScaleThreshold), $"The Grayscale Threshold cannot be lower than {_minGrayScaleThreshold}");
            if (config.GrayScaleThreshold > _maxGrayScaleThreshold)
                ThrowException(nameof(config.GrayScaleThreshold), $"The Grayscale Threshold cannot be higher than {_maxGrayScaleThreshold}");

            if (config.MultiFaceAreaThreshold < _minMultiFaceAreaThreshold)
                ThrowException(nameof(config.MultiFaceAreaThreshold), $"The Multiple Faces Area Threshold cannot be lower than {_minMultiFaceAreaThreshold}");
            if (config.MultiFaceAreaThreshold > _maxMultiFaceAreaThreshold)
                ThrowException(nameof(config.MultiFaceAreaThreshold), $"The Multiple Faces Area Threshold cannot be higher than {_maxMultiFaceAreaThreshold}");

            if (config.FaceOverlapingThreshold < _minFaceOverlapingThreshold)
                ThrowException(nameof(config.FaceOverlapingThreshold), $"The Face Overlaping Threshold cannot be lower than {_minFaceOverlapingThreshold}");
            if (config.FaceOverlapingThreshold > _maxFaceOverlapingThreshold)
                ThrowException(nameof(config.FaceOverlapingThreshold), $"The Face Overlaping Threshold cannot be higher than {_maxFaceOverlapingThreshold}");

            if (config.LowBrightnessThreshold < _minLowBrightnessThreshold)
                ThrowException(nameof(config.LowBrightnessThreshold), $"The Low Brightness Threshold cannot be lower than {_minLowBrightnessThreshold}");
            if (config.LowBrightnessThreshold > _maxLowBrightnessThreshold)
                ThrowException(nameof(config.LowBrightnessThreshold), $"The Low Brightness Threshold cannot be higher than {_maxLowBrightnessThreshold}");

            if (config.HighBrightnessThreshold < _minHighBrightnessThreshold)
                ThrowException(nameof(config.HighBrightnessThreshold), $"The High Brightness Threshold cannot be lower than {_minHighBrightnessThreshold}");
            if (config.HighBrightnessThreshold > _maxHighBrightnessThreshold)
                ThrowException(nameof(config.HighBrightnessThreshold), $"The High Brightness Threshold cannot be higher than {_maxHighBrightnessThreshold}");

            if (config.MinRelativeAreaAroundFace < _minMinRelativeAreaAroundFace)
                ThrowException(nameof(config.MinRelativeAreaAroundFace), $"The Min Relative Area Around Face cannot be lower than {_minMinRelativeAreaAroundFace}");
            if (config.MinRelativeAreaAroundFace > _maxMinRelativeAreaAroundFace)
                ThrowException(nameof(config.MinRelativeAreaAroundFace), $"The Min Relative Area Around Face cannot be higher than {_maxMinRelativeAreaAroundFace}");

            if (config.NumberStableFrames < _minNumberStableFrames)
                ThrowException(nameof(config.NumberStableFrames), $"The Number Stable Frames cannot be lower than {_minNumberStableFrames}");
            if (config.NumberStableFrames > _maxNumberStableFrames)
                ThrowException(nameof(config.NumberStableFrames), $"The Number Stable Frames cannot be higher than {_maxNumberStableFrames}");

            if (config.StabilityConfidenceThreshold < _minStabilityConfidenceThreshold)
                ThrowException(nameof(config.StabilityConfidenceThreshold), $"The Stability Confidence Threshold cannot be lower than {_minStabilityConfidenceThreshold}");
            if (config.StabilityConfidenceThreshold > _maxStabilityConfidenceThreshold)
                ThrowException(nameof(config.StabilityConfidenceThreshold), $"The Stability Confidence Threshold cannot be higher than {_maxStabilityConfidenceThreshold}");

            if (config.MinMainFaceArea < _minMinMainFaceArea)
                ThrowException(nameof(config.MinMainFaceArea), $"The Min Main Face Area cannot be lower than {_minMinMainFaceArea}");
            if (config.MinMainFaceArea > _maxMinMainFaceArea)
                ThrowException(nameof(config.MinMainFaceArea), $"The Min Main Face Area cannot be higher than {_maxMinMainFaceArea}");

            if (config.MinFaceRelativeSize < _minMinFaceRelativeSize)
                ThrowException(nameof(config.MinFaceRelativeSize), $"Min Face Relative Size cannot be lower than {_minMinFaceRelativeSize}");
            if (config.MinFaceRelativeSize > _maxMinFaceRelativeSize)
                ThrowException(nameof(config.MinFaceRelativeSize), $"Min Face Relative Size cannot be higher than {_maxMinFaceRelativeSize}");

            if (config.MaxFaceRelativeSize < _minMaxFaceRelativeSize)
                ThrowException(nameof(config.MaxFaceRelativeSize), $"The Max Face Relative Size cannot be lower than {_minMaxFaceRelativeSize}");
            if (config.MaxFaceRelativeSize > _maxMaxFaceRelativeSize)
                ThrowException(nameof(config.MaxFaceRelativeSize), $"The Max Face Relative Size cannot be higher than {_maxMaxFaceRelativeSize}");
        }

        /// <summary>
        /// The specific text goes into the inner ArgumentOutOfRangeException, whose message-only
        /// overload leaves ParamName null, while the outer message never varies.
        /// CroppingRelativeMargin = 1.5 gives FieldName "CroppingRelativeMargin", EntityType
        /// IConfig and the inner message "The Cropping Relative Margin cannot be higher than 1".
        /// </summary>
        private static void ThrowException(string fieldName, string message)
        {
            throw new ConfigurationException(typeof(IConfig), fieldName, "Invalid face detection configuration", new ArgumentOutOfRangeException(message, (Exception)null));
        }
    }
}
