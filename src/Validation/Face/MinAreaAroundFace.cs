/*
 * Requires a margin around the face box that still lies fully inside the frame.
 */
using System;
using System.Drawing;

namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class MinAreaAroundFace : IFaceValidator
    {
        private float _minRelativeAreaAroundFace;

        public MinAreaAroundFace(float minRelativeAreaAround)
        {
            _minRelativeAreaAroundFace = minRelativeAreaAround;
        }

        public ErrorCode? Validate(FaceValidationArgs args)
        {
            var resultFaceBBox = args.ResultFaceBBox;
            var image = args.Image;
            var imageArea = new Rectangle(0, 0, image.Width, image.Height);
            // The margin is a fraction of the longer box side. Example: a 200x300 box at 0.15
            // gives 45, and Inflate grows every side by 45, so the frame must hold a 290x390
            // rectangle.
            int marginAroundFace =
                (int)Math.Round(
                    (resultFaceBBox.Width > resultFaceBBox.Height ? resultFaceBBox.Width : resultFaceBBox.Height) * _minRelativeAreaAroundFace,
                    MidpointRounding.AwayFromZero);
            var bboxWithMargin = Rectangle.Inflate(resultFaceBBox.Rectangle, marginAroundFace, marginAroundFace);
            if (!imageArea.Contains(bboxWithMargin))
            {
                return ErrorCode.NoAreaAroundFace;
            }

            return null;
        }
    }
}
