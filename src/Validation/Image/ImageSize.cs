/*
 * Checks frame width, height and pixel count against fixed bounds, reporting one specific error.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Image
{
    public class ImageSize : IImageValidator
    {
        private int _minArea;
        private int _maxArea;
        private int _minWidth;
        private int _maxWidth;
        private int _minHeight;
        private int _maxHeight;

        public ImageSize(int minArea, int maxArea, int minWidth, int maxWidth, int minHeight, int maxHeight)
        {
            _minArea = minArea;
            _maxArea = maxArea;
            _minWidth = minWidth;
            _maxWidth = maxWidth;
            _minHeight = minHeight;
            _maxHeight = maxHeight;
        }

        public ErrorCode? Validate(System.Drawing.Image image)
        {
            var imageArea = image.Width * image.Height;
            // Minimum checks all run before maximum checks, in the order width, height, area.
            // Example: a 300x2100 frame passes every minimum and the width maximum, then fails
            // with ImageMaxHeight.
            if (image.Width < _minWidth)
            {
                return ErrorCode.ImageMinWidth;
            }
            if (image.Height < _minHeight)
            {
                return ErrorCode.ImageMinHeight;
            }
            if (imageArea < _minArea)
            {
                return ErrorCode.ImageMinPixels;
            }
            if (image.Width > _maxWidth)
            {
                return ErrorCode.ImageMaxWidth;
            }
            if (image.Height > _maxHeight)
            {
                return ErrorCode.ImageMaxHeight;
            }
            // Example: 1800x1500 is within both side limits, but its 2,700,000 pixels exceed the
            // default 2,100,000, so ImageMaxPixels is returned.
            if (imageArea > _maxArea)
            {
                return ErrorCode.ImageMaxPixels;
            }

            return null;
        }
    }
}
