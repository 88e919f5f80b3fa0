/*
 * Turns a detected face box into a crop rectangle and cuts that area out of an image.
 * SelectFaceArea squares the box on its height, adds a relative margin on each side and clamps the
 * result to the image bounds. Crop then copies that rectangle into a new bitmap.
 */
using System.Drawing;

namespace Tordavia.FCM.FaceDetection.Cropping
{
    public class CroppingService : ICroppingService
    {
        /// <summary>
        /// Margin on each side as a fraction of the face size; it is set once at construction.
        /// </summary>
        private float _relativeMarginPercentage;

        public CroppingService(float relativeMarginPercentage)
        {
            _relativeMarginPercentage = relativeMarginPercentage;
        }

        public Image Crop(Image image, Rectangle rectangle)
        {
            return CropImage(image, rectangle);
        }

        /// <summary>
        /// Worked example with margin 0.2, a 100x100 face at (10,50) and a 300x300 image. marginX
        /// is 20, so left becomes -10 and is clamped to 0, and the width becomes 100+10+20=130. Top
        /// is 30 and height is 140, giving (0,30,130,140). The int casts truncate the float values.
        /// </summary>
        public Rectangle SelectFaceArea(Image image, Rectangle rectangle)
        {
            var imgWidth = image.Width;
            var imgHeight = image.Height;

            var faceHeight = rectangle.Height;
            var faceTop = rectangle.Y;

            var faceWidth = rectangle.Width;
            // Centres a square of side faceHeight on the box, and integer division drops half a
            // pixel when the difference is odd. If the square starts left of 0, the overflow is
            // taken off the width.
            var faceLeft = rectangle.X - (faceHeight - faceWidth) / 2;

            faceWidth = faceHeight;
            if (faceLeft < 0)
            {
                faceWidth += faceLeft;
                faceLeft = 0;
            }

            // add margin
            var marginX = _relativeMarginPercentage * faceWidth;
            var marginY = _relativeMarginPercentage * faceHeight;

            // add margin on left
            float cropAreaLeft = faceLeft - marginX;
            if (cropAreaLeft < 0)
            {
                cropAreaLeft = 0;
            }

            // add margin on top
            float cropAreaTop = faceTop - marginY;
            if (cropAreaTop < 0)
            {
                cropAreaTop = 0;
            }

            // add (left/right) margins to width
            float cropAreaWidth = faceWidth + faceWidth * (_relativeMarginPercentage + _relativeMarginPercentage);
            // check if margins exist on left
            if ((faceLeft - faceWidth * _relativeMarginPercentage) != cropAreaLeft)
            {
                cropAreaWidth = faceWidth + faceLeft + faceWidth * _relativeMarginPercentage;
            }

            // correct width if needed 
            if ((cropAreaWidth + cropAreaLeft) > imgWidth)
            {
                cropAreaWidth = imgWidth - cropAreaLeft;
            }

            // add (top/bottom) margins to height
            float cropAreaHeight = faceHeight + faceHeight * (_relativeMarginPercentage + _relativeMarginPercentage);
            // check if margins exist on top
            if ((faceTop - faceHeight * _relativeMarginPercentage) != cropAreaTop)
            {
                cropAreaHeight = faceHeight + faceTop + faceHeight * _relativeMarginPercentage;
            }

            // correct height if needed
            if ((cropAreaHeight + cropAreaTop) > imgHeight)
            {
                cropAreaHeight = imgHeight - cropAreaTop;
            }

            return new Rectangle((int)cropAreaLeft, (int)cropAreaTop, (int)cropAreaWidth, (int)cropAreaHeight);
        }

        /// <summary>
        /// The caller owns the returned bitmap, and the source image is not disposed. A zero width
        /// or height makes the Bitmap constructor throw.
        /// </summary>
        private static Image CropImage(Image image, Rectangle rectangle)
        {
            var croppedImage = new Bitmap(rectangle.Width, rectangle.Height);
            using (var graphics = Graphics.FromImage(croppedImage))
            {
                graphics.DrawImage(
                    image,
                    new Rectangle(0, 0, croppedImage.Width, croppedImage.Height),
                    rectangle,
                    GraphicsUnit.Pixel);
            }

            return croppedImage;
        }
    }
}
