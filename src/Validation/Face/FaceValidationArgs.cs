/*
 * Bundles what one frame's face validators need.
 */
using System.Collections.Generic;
using System.Drawing;
using Tordavia.FCM.FaceDetection.Result;

namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class FaceValidationArgs
    {
        /// <summary>
        /// Either the crop area around the face or the whole frame, depending on whether cropping
        /// was requested.
        /// </summary>
        public Rectangle ResultFaceArea { get; set; }
        public BBox ResultFaceBBox { get; set; }
        public IEnumerable<BBox> OtherFaces { get; set; }
        public System.Drawing.Image Image { get; set; }
        /// <summary>
        /// A tight crop of the face box; the detector disposes it after the face checks.
        /// </summary>
        public System.Drawing.Image FaceImage { get; set; }
    }
}
