/*
 * An immutable face rectangle in integer pixels with its score, exposing the rectangle's edges and
 * size directly.
 */
using System;
using System.Drawing;

namespace Tordavia.FCM.FaceDetection.Result
{
    public class BBox : IEquatable<BBox>
    {
        public BBox(Rectangle rectangle, float prob)
        {
            Prob = prob;
            Rectangle = rectangle;
        }

        public float Prob { get; private set; }

        public Rectangle Rectangle { get; private set; }

        public int X { get { return Rectangle.X; } }

        public int Y { get { return Rectangle.Y; } }

        public int Width { get { return Rectangle.Width; } }

        public int Height { get { return Rectangle.Height; } }

        /// <summary>
        /// Right and Bottom come from Rectangle, so they equal X + Width and Y + Height.
        /// </summary>
        public int Right { get { return Rectangle.Right; } }

        public int Left { get { return Rectangle.Left; } }

        public int Top { get { return Rectangle.Top; } }

        public int Bottom { get { return Rectangle.Bottom; } }

        public override bool Equals(object obj) => Equals(obj as BBox);

        /// <summary>
        /// Equality needs the same rectangle and exactly the same float score. The hash combines
        /// both, so equal boxes hash alike.
        /// </summary>
        public bool Equals(BBox other) => other != null && Rectangle.Equals(other.Rectangle) && Prob == other.Prob;

        public override int GetHashCode() => new Tuple<Rectangle, float>(Rectangle, Prob).GetHashCode();
    }
}
