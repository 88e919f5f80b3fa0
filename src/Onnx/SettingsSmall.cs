/*
 * Model settings for an input 320 wide and 240 high. The model bytes are read from an embedded
 * resource whenever an instance is created.
 */
namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal class SettingsSmall : IModelSettings
    {
        public int ModelInputImageHeight { get; } = 240;
        public int ModelInputImageWidth { get; } = 320;
        public byte[] Model { get; } = ModelInput.GetModel("Tordavia.FCM.FaceDetection.FaceDetectorModel.320.onnx");
    }
}
