/*
 * Picks the first box in enumeration order and ignores score and size. An empty sequence throws
 * from ElementAt.
 */
using Tordavia.FCM.FaceDetection.Result;
using System.Collections.Generic;
using System.Linq;

namespace Tordavia.FCM.FaceDetection.FaceSelector
{
    public class FirstFace : IFaceSelector
    {
        public BBox SelectFace(IEnumerable<BBox> faces)
        {
            return faces.ElementAt(0);
        }
    }
}
