/*
 * Internal settings that supply model bytes and the input image height and width.
 */
namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal interface IModelSettings
    {
        int ModelInputImageHeight { get; }
        int ModelInputImageWidth { get; }
        byte[] Model { get; }
    }
}
