/*
 * Picks a single face box from a set of detected boxes.
 */
using System.Collections.Generic;
using Tordavia.FCM.FaceDetection.Result;

namespace Tordavia.FCM.FaceDetection.FaceSelector
{
    public interface IFaceSelector
    {
        BBox SelectFace(IEnumerable<BBox> faces);
    }
}
