/*
 * Builds a fully wired FaceDetector, creating new validators, cropping, selection, stability and
 * encoding services on each call. Values the caller may tune come from the given config; IoU,
 * image size and payload limits always come from the static default instance. The parameterless
 * overload uses that same default instance as the config.
 */
using System.Collections.Generic;
using Tordavia.FCM.FaceDetection.Cropping;
using Tordavia.FCM.FaceDetection.FaceSelector;
using Tordavia.FCM.FaceDetection.Images;
using Tordavia.FCM.FaceDetection.Onnx;
using Tordavia.FCM.FaceDetection.Utils.Extensions;
using Tordavia.FCM.FaceDetection.Validation.Face;
using Tordavia.FCM.FaceDetection.Validation.Image;
using Tordavia.FCM.FaceDetection.Validation.Output;
using Tordavia.FCM.FaceDetection.Validation.Stability;

namespace Tordavia.FCM.FaceDetection
{
    public static class FaceDetectorFactory
    {
        /// <summary>
        /// Shared by every call; it also supplies the internal limits for detectors built from a
        /// custom config.
        /// </summary>
        private static DefaultConfig _defaultConfig = new DefaultConfig();

        public static IFaceDetector NewInstance()
        {
            return NewInstance(_defaultConfig);
        }

        public static IFaceDetector NewInstance(IConfig config)
        {
            // Validated before any service is built from it.
            config.Validate();

            // ImageSize is listed first, so a frame of the wrong size is rejected before the
            // whole-image colour conversion in GrayScale.
            var imageValidators = new List<IImageValidator>()
            {
                new Validation.Image.ImageSize(_defaultConfig.MinImageArea, _defaultConfig.MaxImageArea, _defaultConfig.MinImageWidth, _defaultConfig.MaxImageWidth, _defaultConfig.MinImageHeight, _defaultConfig.MaxImageHeight),
                new Validation.Image.GrayScale(config.GrayScaleThreshold)
            };

            // Order sets which error is reported: a 150x150 face fails MinFaceSize with
            // FaceTooSmall before the relative size, margin, overlap or brightness checks run.
            var faceValidators = new List<IFaceValidator>()
            {
                new Validation.Face.MinFaceSize(config.MinMainFaceArea),
                new Validation.Face.FaceRelativeSize(config.MinFaceRelativeSize, config.MaxFaceRelativeSize),
                new Validation.Face.MinAreaAroundFace(config.MinRelativeAreaAroundFace),
                new Validation.Face.MultiFaceInArea(config.MultiFaceAreaThreshold, config.FaceOverlapingThreshold),
                new Validation.Face.Brightness(config.LowBrightnessThreshold, config.HighBrightnessThreshold),
            };

            var outputValidators = new List<IOutputValidator>()
            {
                new Validation.Output.Payload(_defaultConfig.MinPayloadSize, _defaultConfig.MaxPayloadSize)
            };

            var croppingService = new CroppingService(
                config.CroppingRelativeMargin);

            var faceSelector = new FirstFace();

            var stabilityValidator = new StabilityValidator(config.NumberStableFrames, config.StabilityConfidenceThreshold);

            var faceDetector = DetectorCreator.Get();

            var base64Service = new Base64Service();

            // Each detector gets its own StabilityValidator, so stable-frame counts are never
            // shared between instances.
            return new FaceDetector(
                config.ProbabilityThreshold,
                _defaultConfig.IouThreshold,
                config.OutputQuality,
                faceDetector,
                croppingService,
                base64Service,
                faceSelector,
                stabilityValidator,
                imageValidators,
                faceValidators,
                outputValidators);
        }
    }
}
