using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using Tordavia.FCM.FaceDetection.Images;
using Tordavia.FCM.FaceDetection.FaceSelector;
using Tordavia.FCM.FaceDetection.Cropping;
using Tordavia.FCM.FaceDetection.Onnx;
using Tordavia.FCM.FaceDetection.Validation.Image;
using Tordavia.FCM.FaceDetection.Validation.Face;
using Tordavia.FCM.FaceDetection.Validation.Output;
using Tordavia.FCM.FaceDetection.Result;

namespace Tordavia.FCM.FaceDetection
{
    /// <summary>
    /// A convenience face detector that allows configuring it with name object dependencies
    /// </summary>
    public interface IFaceDetector : System.IDisposable
    {
        /// <summary>
        /// Detects human faces inside an image and optionally crops the face
        /// </summary>
        /// <param name="image">An non-null Image object</param>
        Task<FaceDetectorResult> DetectAsync(
            Image image,
            bool crop = false,
            CancellationToken cancellationToken = default(CancellationToken));
    }
}
