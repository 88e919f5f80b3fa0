/*
 * A box candidate in pixel coordinates, carrying its model score and candidate index. Width,
 * height and area are derived from its edges.
 */
using System;
using System.Drawing;

namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal class ResultBoxData
    {
        public int Index { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Right { get; set; }
        public float Bottom { get; set; }
        public float Prob { get; set; }
        public float Width { get { return Right - Left; } }
        public float Height { get { return Bottom - Top; } }
        public float Area { get { return Width * Height; } }

        /// <summary>
        /// Edges are floored before the size is taken, so Left 10.7 and Right 50.2 give X 10 and
        /// Width 40.
        /// </summary>
        internal Rectangle ToRectangle()
        {
            int left = (int)Math.Floor(Left);
            int top = (int)Math.Floor(Top);
            int right = (int)Math.Floor(Right);
            int bottom = (int)Math.Floor(Bottom);

            return new Rectangle(left, top, right - left, bottom - top);
        }
    }
}
