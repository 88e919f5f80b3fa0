/*
 * Contract for choosing a crop area around a face box and cutting that area out of an image.
 */
using System.Drawing;
using OpenCvSharp;
using OpenCvSharp.Extensions;

namespace Tordavia.FCM.FaceDetection.Cropping
{
    public interface ICroppingService
    {
        Rectangle SelectFaceArea(Image image, Rectangle bbox);
        Image Crop(Image image, Rectangle rectangle);
    }
}
