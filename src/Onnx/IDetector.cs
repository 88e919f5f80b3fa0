/*
 * Finds faces in an image and returns a bounding box for each one, filtered by a confidence level
 * and an iouThreshold value. The interface is disposable, so callers must dispose an
 * implementation when done.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Tordavia.FCM.FaceDetection.Result;

namespace Tordavia.FCM.FaceDetection.Onnx
{
    public interface IDetector: System.IDisposable
    {
        /// <returns>Bounding boxes of all faces detected</returns>
        Task<IEnumerable<BBox>> DetectAsync(Image imageData, FaceConfidenceThreshold probabilityThreshold, float iouThreshold, CancellationToken cancellationToken = default(CancellationToken));
    }
}
