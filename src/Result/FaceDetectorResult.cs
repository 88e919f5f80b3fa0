/*
 * Holds the outcome of a detection: the result image, its Base64 text, the main and other boxes,
 * and an optional error code. It also keeps the source image and the region the result covers, so
 * the main box can be shifted into crop coordinates when drawing. JPEG saving goes through
 * ImageMetadata, and overlays go through Debug.DrawFaces.
 */
using Tordavia.FCM.FaceDetection.Drawing;
using Tordavia.FCM.FaceDetection.Images;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using ImageFormat = Tordavia.FCM.FaceDetection.Images.ImageFormat;

namespace Tordavia.FCM.FaceDetection.Result
{
    public class FaceDetectorResult
    {
        private readonly Image _srcImage;
        private readonly bool _cropped;
        private readonly Rectangle _resultBBox;
        private readonly ImageFormat _imageFormat;
        private readonly ImageQuality _imageQuality;

        public FaceDetectorResult(Image srcImage, Image resultImage, BBox mainBBox, IEnumerable<BBox> otherBBoxes, string resultB64, ErrorCode? error, bool cropped, Rectangle? resultBBox, ImageQuality imageQuality)
        {
            _srcImage = srcImage;
            _cropped = cropped;
            // When no region is given, srcImage's size is read and the whole image from (0,0) is
            // used, which makes the crop offset zero.
            _resultBBox = resultBBox ?? new Rectangle(0, 0, srcImage.Width, srcImage.Height);
            _imageFormat = ImageFormat.JPEG;
            _imageQuality = imageQuality;

            ResultB64 = resultB64;
            Image = resultImage;
            MainBBox = mainBBox;
            // A null set of other boxes becomes an empty list, so OtherBBoxes is never null.
            OtherBBoxes = otherBBoxes ?? new List<BBox>();
            Error = error;
        }

        public string ResultB64 { get; private set; }

        public Image Image { get; private set; }

        public BBox MainBBox { get; private set; }

        public IEnumerable<BBox> OtherBBoxes { get; private set; }

        public ErrorCode? Error { get; private set; }

        /// <summary>
        /// Moves the main box by the region's origin. A box at (300,200) in a region starting at
        /// (250,150) lands at (50,50) with the same size and score.
        /// </summary>
        private BBox CropMainBBox
        {
            get
            {
                var newPoint = new Point(MainBBox.X - _resultBBox.X, MainBBox.Y - _resultBBox.Y);
                return new BBox(new Rectangle(newPoint, MainBBox.Rectangle.Size), MainBBox.Prob);
            }
        }

        private ImageCodecInfo ImageFormatEncoder => ImageMetadata.GetImageFormatEncoder(_imageFormat);
        
        private EncoderParameters ImageEncoderParameters => ImageMetadata.GetEncoderParameters(_imageFormat, _imageQuality);

        /// <summary>
        /// Saves JPEG at the configured quality. With debugInfo, the saved image is a new drawing,
        /// not the stored Image, and is disposed once saved.
        /// </summary>
        public void SaveResultImage(string filename, bool debugInfo = false, bool debugText = false)
        {
            var imageToSave = Image;
            if (debugInfo)
            {
                imageToSave = DrawResultFace(text: debugText);
            }
            // A fresh parameter object is built for each save and disposed once the file is
            // written.
            using (var encoderParameters = ImageEncoderParameters)
            {
                imageToSave.Save(filename, ImageFormatEncoder, encoderParameters);
            }
            // Only the debug drawing is disposed, and the stored Image stays with this result.
            if (debugInfo)
            {
                imageToSave.Dispose();
            }
        }

        public Image DrawResultFace(bool text = false, bool mirror = false)
        {
            // Drawing happens on the result image, so a cropped result needs the main box moved
            // into crop coordinates.
            var faceBox = _cropped ? CropMainBBox : MainBBox;
            return Debug.DrawFaces(Image, faceBox, null, text, mirror);
        }

        public Image DrawFaces(bool text = false, bool mirror = false)
        {
            // Draws every box on the source image, where the stored coordinates apply unchanged.
            return Debug.DrawFaces(_srcImage, MainBBox, OtherBBoxes, text, mirror);
        }
    }
}
