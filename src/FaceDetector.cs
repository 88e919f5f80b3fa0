/*
 * Runs one frame through a fixed pipeline: image checks, the detection model, picking one face,
 * face checks, optional cropping, base64 encoding, payload checks and finally a stability check
 * across frames. Each stage that reports an error returns a FaceDetectorResult with that code at
 * once, so later stages never run. Validators within a stage run in list order, and the first
 * error wins. The stability validator keeps state between DetectAsync calls on the same instance,
 * and DetectAsync decides after every frame whether that history is kept or cleared.
 */
using System.Threading.Tasks;
using System.Linq;
using Tordavia.FCM.FaceDetection.Utils.Extensions;
using Tordavia.FCM.FaceDetection.Result;
using Tordavia.FCM.FaceDetection.Images;
using Tordavia.FCM.FaceDetection.FaceSelector;
using Tordavia.FCM.FaceDetection.Cropping;
using Tordavia.FCM.FaceDetection.Onnx;
using System.Threading;
using Tordavia.FCM.FaceDetection.Validation.Image;
using System.Collections.Generic;
using Tordavia.FCM.FaceDetection.Validation.Face;
using Tordavia.FCM.FaceDetection.Validation.Output;
using Tordavia.FCM.FaceDetection.Validation.Stability;
using System.Drawing;
using System;

namespace Tordavia.FCM.FaceDetection
{
    public class FaceDetector : IFaceDetector, IDisposable
    {
        /// <summary>
        /// The only dependency this class disposes.
        /// </summary>
        private readonly IDetector _faceDetector;
        private readonly ICroppingService _croppingService;
        private readonly IFaceSelector _faceSelector;
        private readonly IBase64Service _base64Service;
        private readonly IEnumerable<IImageValidator> _imageValidators;
        private readonly IEnumerable<IFaceValidator> _faceValidators;
        private readonly IEnumerable<IOutputValidator> _outputValidators;
        /// <summary>
        /// Shared across all calls on this instance; its history spans frames, not a single call.
        /// </summary>
        private readonly IStabilityValidator _stabilityValidator;
        private readonly FaceConfidenceThreshold _probabilityThreshold;
        private readonly float _iouThreshold;
        private readonly ImageQuality _outputImageQuality;

        public FaceDetector(
            FaceConfidenceThreshold probabilityThreshold,
            float iouThreshold,
            ImageQuality outputImageQuality,
            IDetector faceDetector,
            ICroppingService croppingService,
            IBase64Service base64Service,
            IFaceSelector faceSelector,
            IStabilityValidator stabilityValidator,
            IEnumerable<IImageValidator> imageValidators,
            IEnumerable<IFaceValidator> faceValidators,
            IEnumerable<IOutputValidator> outputValidators)
        {
            _faceDetector = faceDetector;
            _croppingService = croppingService;
            _base64Service = base64Service;
            _faceSelector = faceSelector;
            _stabilityValidator = stabilityValidator;
            _imageValidators = imageValidators;
            _faceValidators = faceValidators;
            _outputValidators = outputValidators;
            _probabilityThreshold = probabilityThreshold;
            _iouThreshold = iouThreshold;
            _outputImageQuality = outputImageQuality;
        }

        /// <summary>
        /// Works on a clone, so the caller's image is not the one placed into the result or
        /// cropped. History is kept only when the result is FaceNotStable, so consecutive unstable
        /// frames can build up to the required count. Any other error breaks the sequence and
        /// clears it, and a success also clears it, so the next capture starts counting again.
        /// </summary>
        public async Task<FaceDetectorResult> DetectAsync(Image image, bool crop = false, CancellationToken cancellationToken = default)
        {
            var imageClone = (Image)image.Clone();

            var detectorResult = await RunFaceDetectionAsync(imageClone, crop, cancellationToken);
            if (detectorResult.Error.HasValue && detectorResult.Error.Value != ErrorCode.FaceNotStable)
            {
                _stabilityValidator.Reset();
            }
            if (!detectorResult.Error.HasValue)
            {
                _stabilityValidator.Reset();
            }

            // Checked only after the result is built and stability state is updated, so a
            // cancelled call still changes the stability history.
            cancellationToken.ThrowIfCancellationRequested();
            return detectorResult;
        }

        private async Task<FaceDetectorResult> RunFaceDetectionAsync(
            Image image,
            bool crop,
            CancellationToken cancellationToken)
        {
            // Cheap image checks run before the model, so rejected frames never reach detection.
            var imageError = ValidateImage(image);
            if (imageError != null)
            {
                return new FaceDetectorResult(
                    image,
                    image,
                    null,
                    null,
                    "",
                    imageError,
                    false,
                    null,
                    _outputImageQuality);
            }
            // Candidates below the confidence threshold and overlaps above the IoU threshold are
            // handled by the detector, not here.
            var detectedFaces = await _faceDetector.DetectAsync(image, _probabilityThreshold, _iouThreshold, cancellationToken);
            if (!detectedFaces.Any())
            {
                return new FaceDetectorResult(
                    image,
                    image,
                    null,
                    null,
                    "",
                    ErrorCode.NoFace,
                    false,
                    null,
                    _outputImageQuality);
            }

            // The factory wires FirstFace here.
            var resultFace = _faceSelector.SelectFace(detectedFaces);

            // With crop, the area is the margin-expanded region chosen by the cropping service;
            // without it, the whole frame. MultiFaceInArea measures other faces against this area.
            var faceArea = crop ? _croppingService.SelectFaceArea(image, resultFace.Rectangle) : new Rectangle(0, 0, image.Width, image.Height);
            // The tight face crop is used only by the brightness check, and is disposed once the
            // face checks have run.
            var faceImage = _croppingService.Crop(image, resultFace.Rectangle);

            // Every box equal to the selected one is excluded. The query is deferred, so each
            // validator that reads it, and the result, enumerate it again.
            var otherFaces = detectedFaces.Where(f => !f.Equals(resultFace));
            var validationArgs = new FaceValidationArgs
            {
                Image = image,
                ResultFaceArea = faceArea,
                ResultFaceBBox = resultFace,
                OtherFaces = otherFaces,
                FaceImage = faceImage
            };

            var validationError = ValidateFaces(validationArgs);
            // Disposed before branching, so the tight crop is released on both the error and the
            // success path.
            faceImage.Dispose();
            if (validationError != null)
            {
                // Nothing is cropped yet: the result image is the whole frame.
                return new FaceDetectorResult(
                    image,
                    image,
                    resultFace,
                    otherFaces,
                    "",
                    validationError,
                    false,
                    faceArea,
                    _outputImageQuality);
            }

            // Without crop, this is the same object as image. With crop, it is a new image that
            // then goes into the result.
            var imageForEncoding = image;
            if (crop)
            {
                imageForEncoding = _croppingService.Crop(image, faceArea);
            }
            var base64 = _base64Service.Encode(imageForEncoding, _outputImageQuality);

            var outputValidationArgs = new OutputValidationArgs
            {
                Base64Image = base64
            };

            var payloadError = ValidateOutput(outputValidationArgs);
            if (payloadError != null)
            {
                // The cropped image is returned, but base64 is empty on every error path; only the
                // final success result carries the encoding.
                return new FaceDetectorResult(
                    image,
                    imageForEncoding,
                    resultFace,
                    otherFaces,
                    "",
                    payloadError,
                    crop,
                    faceArea,
                    _outputImageQuality);
            }

            // Runs last, so only frames that passed every other check count toward the
            // stable-frame total.
            var stabilityError = _stabilityValidator.Validate(resultFace);
            if (stabilityError != null)
            {
                return new FaceDetectorResult(
                    image,
                    imageForEncoding,
                    resultFace,
                    otherFaces,
                    "",
                    stabilityError,
                    crop,
                    faceArea,
                    _outputImageQuality);
            }

            // stabilityError is null here, so this is the only result that has no error code.
            return new FaceDetectorResult(
                 image,
                 imageForEncoding,
                 resultFace,
                 otherFaces,
                 base64,
                 stabilityError,
                 crop,
                 faceArea,
                 _outputImageQuality);
        }

        /// <summary>
        /// Returns null when the list is empty or every validator passes; ValidateFaces and
        /// ValidateOutput follow the same first-error rule.
        /// </summary>
        private ErrorCode? ValidateImage(Image image)
        {
            foreach (var validator in _imageValidators)
            {
                var error = validator.Validate(image);
                if (error != null)
                {
                    return error;
                }
            }

            return null;
        }

        private ErrorCode? ValidateFaces(FaceValidationArgs args)
        {
            foreach (var validator in _faceValidators)
            {
                var error = validator.Validate(args);
                if (error != null)
                {
                    return error;
                }
            }

            return null;
        }

        private ErrorCode? ValidateOutput(OutputValidationArgs args)
        {
            foreach (var validator in _outputValidators)
            {
                var error = validator.Validate(args);
                if (error != null)
                {
                    return error;
                }
            }

            return null;
        }

        /// <summary>
        /// Releases only the detection model; services, validators and any images in returned
        /// results are not disposed here.
        /// </summary>
        public void Dispose()
        {
            _faceDetector.Dispose();
        }
    }
}
