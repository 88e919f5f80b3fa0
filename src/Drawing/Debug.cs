/*
 * Draws face boxes, with optional text, onto a copy of an image for debugging. DrawFaces draws the
 * other boxes in yellow first and the main box in lime last, so the main box sits on top where
 * boxes overlap. Each box can get two text lines, one with its area and size and one with its
 * probability, optionally mirrored inside the box.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using Tordavia.FCM.FaceDetection.Result;
using Font = System.Drawing.Font;
using SolidBrush = System.Drawing.SolidBrush;

namespace Tordavia.FCM.FaceDetection.Drawing
{
    public static class Debug
    {
        //styles
        private static FontFamily _debugTextFontFamily = new FontFamily("Segoe UI");

        private static Color _mainFaceColor = Color.Lime;
        private static Color _otherFacesColor = Color.Yellow;

        private const int _bboxRectangleWidth = 4;
        private const int _debugTextMargin = 3;
        private const int _debugTextFontSize = 10;
        private const int _debugTextBottomMargin = 1;

        public static Image DrawFaces(
            Image image,
            BBox mainBBox,
            IEnumerable<BBox> otherBBoxes,
            bool writeDebugText,
            bool mirrorDebugText)
        {
            // Drawing on a clone leaves the input untouched; the caller owns the returned image
            // and must dispose it.
            var resultImage = (Image) image.Clone();

            using (var graphics = Graphics.FromImage(resultImage))
            {
                // A null list is skipped, and a null main box is skipped below in the same way.
                if (otherBBoxes != null)
                {
                    foreach (var otherBox in otherBBoxes)
                    {
                        DrawFace(graphics, otherBox, writeDebugText, _otherFacesColor, mirrorDebugText);
                    }
                }

                if (mainBBox != null)
                {
                    DrawFace(graphics, mainBBox, writeDebugText, _mainFaceColor, mirrorDebugText);
                }
            }

            return resultImage;
        }

        private static void DrawFace(
            Graphics graphics,
            BBox bbox,
            bool writeDebugText,
            Color debugInfoColor,
            bool mirrorDebugText)
        {
            using (var pen = new Pen(debugInfoColor, _bboxRectangleWidth))
            {
                graphics.DrawRectangle(pen, bbox.Rectangle);
            }
            
            if (writeDebugText)
            {
                var infos = new List<KeyValuePair<string, object>>
                {
                    new KeyValuePair<string, object>(
                        "s",
                        $"{bbox.Width * bbox.Height} ({bbox.Width}x{bbox.Height})"
                    ),
                    new KeyValuePair<string, object>("p", bbox.Prob)
                };

                // Lines start 3 units below the box top and step down by 11, so a box at Y=50 gets
                // text at 53 and 64.
                var topMargin = bbox.Y + _debugTextMargin;
                foreach (var info in infos)
                {
                    var text = $"{info.Key}: {info.Value}";
                    DrawText(graphics, bbox, debugInfoColor, text, topMargin, mirrorDebugText);
                    topMargin += _debugTextFontSize + _debugTextBottomMargin; // next line bottom
                }
            }
        }

        private static void DrawText(
            Graphics graphics,
            BBox bbox,
            Color debugInfoColor,
            string text,
            int topMargin,
            bool mirrorDebugText)
        {
            // Graphics.Transform returns a copy, so oldTransform can be restored and newTransform
            // disposed independently. When not mirroring, newTransform is just an unchanged copy.
            var oldTransform = graphics.Transform;
            var newTransform = graphics.Transform;
            if (mirrorDebugText)
            {
                // Maps the box's top-left corner to its top-right, its top-right to its top-left
                // and its bottom-left to its bottom-right, inset by one pixel. This flips the text
                // horizontally within the box.
                var points = new[]
                {
                    new Point(bbox.Right - 1, bbox.Top),
                    new Point(bbox.Left + 1, bbox.Top),
                    new Point(bbox.Right - 1, bbox.Bottom)
                };
                newTransform = new Matrix(bbox.Rectangle, points);
            }

            try
            {
                graphics.Transform = newTransform;
                using (var debugTextFont = new Font(_debugTextFontFamily, _debugTextFontSize))
                using (var debugTextBrush = new SolidBrush(debugInfoColor))
                {
                    graphics.DrawString(text, debugTextFont, debugTextBrush, bbox.X + _debugTextMargin, topMargin);
                }
            }
            finally
            {
                // Restores the earlier transform even if drawing throws, so later text is not
                // drawn flipped.
                graphics.Transform = oldTransform;
                newTransform.Dispose();
            }
        }
    }
}
