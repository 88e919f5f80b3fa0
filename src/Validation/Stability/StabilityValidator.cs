/*
 * Counts consecutive frames in which the face box stays in nearly the same place. The stack holds
 * the boxes accepted since the last reset, and each new box is compared only with the most recent
 * one. FaceDetector calls Reset after any result other than FaceNotStable, so the count spans
 * calls only while frames keep failing on stability.
 */
using Tordavia.FCM.FaceDetection.Result;
using Tordavia.FCM.FaceDetection.Validation.Face;

using System;
using System.Collections.Generic;
using System.Drawing;

namespace Tordavia.FCM.FaceDetection.Validation.Stability
{
    public class StabilityValidator : IStabilityValidator
    {
        private readonly int _requiredStableFrames;
        private readonly Stack<Rectangle> _faces;
        private readonly float _stabilityConfidenceThreshold;

        public StabilityValidator(int requiredStableFrames, float stabilityConfidenceThreshold)
        {
            _requiredStableFrames = requiredStableFrames;
            _stabilityConfidenceThreshold = stabilityConfidenceThreshold;
            _faces = new Stack<Rectangle>();
        }

        public void Reset()
        {
            if (_faces.Count > 0)
            {
                _faces.Clear();
            }
        }

        /// <summary>
        /// Trace with 3 required frames: an empty stack pushes and returns FaceNotStable at count
        /// 1. A similar box gives count 2, still FaceNotStable. A third similar box gives count 3
        /// and returns null. A box that moved clears the stack and restarts the count at 1.
        /// </summary>
        public ErrorCode? Validate(BBox bbox)
        {
            var rectangle = bbox.Rectangle;
            if (!IsSameFace(rectangle))
            {
                Reset();

                _faces.Push(rectangle);
                return ErrorCode.FaceNotStable;
            }

            _faces.Push(rectangle);
            if (_faces.Count < _requiredStableFrames)
            {
                return ErrorCode.FaceNotStable;
            }

            return null;
        }

        /// <summary>
        /// Both ratios must reach the threshold, so a much larger or smaller box that contains the
        /// previous one does not count as the same face. Example: two 100x100 boxes 5 px apart
        /// overlap by 95x100, giving 0.95 on both sides, which passes the default 0.9.
        /// </summary>
        private bool IsSameFace(Rectangle face)
        {
            if (_faces.Count == 0)
            {
                return true;
            }

            var lastFace = _faces.Peek();
            var overlap = Rectangle.Intersect(face, lastFace);
            var lastArea = (float)lastFace.Width * lastFace.Height;
            var currentArea = (float)face.Width * face.Height;
            var overlappingArea = (float)overlap.Width * overlap.Height;
            var lastAreaOverlap = overlappingArea / lastArea;
            var currentAreaOverlap = overlappingArea / currentArea;
            return lastAreaOverlap >= _stabilityConfidenceThreshold && currentAreaOverlap >= _stabilityConfidenceThreshold;
        }
    }
}
