/*
 * Detects faces with an ONNX model. The image is turned into an OpenCV Mat, resized to the model's
 * input size and normalized into a 1x3xHxW float tensor. The session's score and box outputs are
 * then turned into pixel boxes on the source image. Candidates above the confidence cutoff are
 * scaled, thinned by overlap suppression and returned as BBox values. The session lives from
 * construction until Dispose.
 */
using Tordavia.FCM.FaceDetection.Result;
using Microsoft.ML.OnnxRuntime;
using OpenCvSharp;
using OpenCvSharp.Extensions;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal sealed class Detector : IDetector, IDisposable
    {
        private readonly InferenceSession _session;
        private readonly IModelSettings _settings;

        public Detector(IModelSettings modelSettings)
        {
            _settings = modelSettings;
            _session = new InferenceSession(modelSettings.Model);
        }
        
        public Task<IEnumerable<BBox>> DetectAsync(Image imageData, FaceConfidenceThreshold probabilityThreshold, float iouThreshold, CancellationToken cancellationToken = default)
        {
            Mat src;
            // The Image is copied into a Bitmap only to get a Mat. The bitmap is disposed at once,
            // and ProcessMat disposes the Mat later.
            using (var bitmap = new Bitmap(imageData))
            {
                src = bitmap.ToMat();
            }

            var inputImage = ProcessMat(_settings.ModelInputImageWidth, _settings.ModelInputImageHeight, src);

            // Conversion and preprocessing run on the caller's thread, and only inference and
            // filtering go to the thread pool. The token is checked once, before inference.
            return Task.Run(() => GetPredictions(inputImage, probabilityThreshold.Value(), iouThreshold, cancellationToken));
        }  

        private IEnumerable<BBox> GetPredictions(ModelInput input, float probabilityThreshold, float iouThreshold, CancellationToken cancellationToken = default)
        {
            IEnumerable<BBox> result;

            cancellationToken.ThrowIfCancellationRequested();

            List<NamedOnnxValue> inputs = new List<NamedOnnxValue>
            {
                NamedOnnxValue.CreateFromTensor("input", input.ImageData)
            };

            using (var outputData = _session.Run(inputs))
            {
                // The first output holds two values per candidate and only odd positions are kept.
                // So [0.3, 0.7, 0.9, 0.1] gives score 0.7 for candidate 0 and score 0.1 for
                // candidate 1.
                Func<float, int, bool> selectScoreInPosition = (float v, int i) => i % 2 == 1;

                var scores = outputData.First().AsEnumerable<float>().Where(selectScoreInPosition);
                // The last output holds four values per candidate, read starting at candidate
                // index times four.
                var boxes = outputData.Last().AsEnumerable<float>();

                // Indexes are assigned before the threshold filter, so each box keeps its
                // candidate position as Index. FilterBoundingBoxes ends in ToList, so the outputs
                // are fully read before the using block disposes them.
                result = FilterBoundingBoxes(scores
                    .Select((p, i) => new { i, p })
                    .Where(x => x.p > probabilityThreshold)
                    .Select(ip => GetBoxFromScoreIndex(ip.i, ip.p, boxes, input.SourceWidth, input.SourceHeight)), iouThreshold)
                    .Select(r => new BBox(r.ToRectangle(), r.Prob));
            }

            return result;
        }

        private static ModelInput ProcessMat(int targetWidth, int targetHeight, Mat src)
        {
            ModelInput modelInput = new ModelInput(targetWidth, targetHeight, src.Width, src.Height);

            // Both src and the resized copy are disposed; when no resize is needed they are the same Mat.
            using (src)
            using (var resized = NeedsResizing(targetWidth, targetHeight, src) ? src.Resize(new OpenCvSharp.Size(targetWidth, targetHeight), interpolation: InterpolationFlags.Linear) : src)
            {
                // The loops cover the resized Mat, whose size equals the tensor's height and
                // width. Each pixel's bytes are reversed from OpenCV's BGR order into R, G, B
                // planes and mapped by (v - 127) / 128, so 0 becomes about -0.992 and 255 becomes
                // 1.0.
                for (int y = 0; y < resized.Height; y++)
                {
                    for (int x = 0; x < resized.Width; x++)
                    {
                        var vec = resized.Get<Vec3b>(y, x);
                        modelInput.ImageData[new int[] { 0, 0, y, x }] = (Convert.ToSingle(vec[2]) - 127.0f) / 128;
                        modelInput.ImageData[new int[] { 0, 1, y, x }] = (Convert.ToSingle(vec[1]) - 127.0f) / 128;
                        modelInput.ImageData[new int[] { 0, 2, y, x }] = (Convert.ToSingle(vec[0]) - 127.0f) / 128;
                    }
                }
            }
                
            return modelInput;
        }
        
        private static bool NeedsResizing(int targetWidth, int targetHeight, Mat src)
        {
            return targetWidth != src.Width || targetHeight != src.Height;
        }

        private static ResultBoxData GetBoxFromScoreIndex(int indexOfScore, float prob, IEnumerable<float> boxes, int inputImageWidth, int inputImageHeight)
        {
            // Box values are relative; they are scaled by the source size and then clamped inside
            // the image. For candidate 3, positions 12 to 15 are read. x1 = 0.25 in a 640-wide
            // image gives Left 160, and x2 = 1.02 gives Right min(652.8, 639) = 639.
            var index = indexOfScore * 4;
            var x1 = boxes.ElementAt(index);
            var y1 = boxes.ElementAt(index + 1);
            var x2 = boxes.ElementAt(index + 2);
            var y2 = boxes.ElementAt(index + 3);

            return new ResultBoxData()
            {
                Index = indexOfScore,
                Left = Math.Max(x1 * inputImageWidth, 0.0f),
                Top = Math.Max(y1 * inputImageHeight, 0.0f),
                Right = Math.Min(x2 * inputImageWidth, inputImageWidth - 1.0f),
                Bottom = Math.Min(y2 * inputImageHeight, inputImageHeight - 1.0f),
                Prob = prob,
            };
        }

        private static IEnumerable<ResultBoxData> FilterBoundingBoxes(IEnumerable<ResultBoxData> boxes, float iouThreshold)
        {
            var sortedBoxes = boxes.OrderByDescending(x => x.Prob);

            List<int> indexesToRemove = new List<int>();

            // Every box marks each overlapping lower-ranked box, even a box that is already
            // marked. With scores A > B > C, where A overlaps B and B overlaps C but A does not
            // overlap C, both B and C are removed.
            foreach (var box in sortedBoxes)
            {
                var others = sortedBoxes.Except(new List<ResultBoxData> { box });

                IEnumerable<int> indexesToExcludeFromResult =
                    FindOverlappersWithLowerProbOrSmallerBBox(box, others, iouThreshold);

                indexesToRemove.AddRange(indexesToExcludeFromResult);
            }

            // Boxes are removed by Index, so repeated indexes do no harm, and the result keeps
            // descending score order.
            return sortedBoxes.Where(x => !indexesToRemove.Contains(x.Index)).ToList();
        }

        private static IEnumerable<int> FindOverlappersWithLowerProbOrSmallerBBox(
            ResultBoxData topBox, IEnumerable<ResultBoxData> allOthers, float iouThreshold)
        {
            List<int> indexesToExcludeFromResult = new List<int>();
            // A box only suppresses boxes ranked below it, meaning a lower score, or an equal
            // score with a smaller area. So a box never removes itself, and of two equal-score
            // boxes only the larger can remove the smaller.
            var overlappingBoxes = allOthers.Where(x => x.Prob < topBox.Prob || x.Prob == topBox.Prob && x.Area < topBox.Area);
            foreach (var overlapper in overlappingBoxes)
            {
                if (IntersectionOverUnion(topBox, overlapper) > iouThreshold)
                {
                    indexesToExcludeFromResult.Add(overlapper.Index);
                }
            }
            return indexesToExcludeFromResult;
        }      

        private static float IntersectionOverUnion(ResultBoxData boundingBoxA, ResultBoxData boundingBoxB)
        {
            // A box without positive area gives 0, which also keeps the union from being zero. For
            // (0,0,10,10) and (5,5,15,15) the intersection is 25 and the union is 175, about 0.14.
            if (boundingBoxA.Area <= 0 || boundingBoxB.Area <= 0)
            {
                return 0;
            }

            float maxLeft = Math.Max(boundingBoxA.Left, boundingBoxB.Left);
            float maxTop = Math.Max(boundingBoxA.Top, boundingBoxB.Top);
            float minRight = Math.Min(boundingBoxA.Right, boundingBoxB.Right);
            float minBottom = Math.Min(boundingBoxA.Bottom, boundingBoxB.Bottom);

            var intersectionArea = Math.Max(minBottom - maxTop, 0) * Math.Max(minRight - maxLeft, 0);
            float unionArea = boundingBoxA.Area + boundingBoxB.Area - intersectionArea;

            return intersectionArea / unionArea;
        }

        public void Dispose()
        {
            _session.Dispose();
        }
    }
}
