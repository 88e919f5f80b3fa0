/*
 * Holds the model's input tensor together with the source image size, and loads model bytes
 * embedded in the assembly.
 */
using Microsoft.ML.OnnxRuntime.Tensors;
using System.IO;
using System.Reflection;

namespace Tordavia.FCM.FaceDetection.Onnx
{
    internal class ModelInput
    {
        public Tensor<float> ImageData { get; }
        public int SourceWidth { get; }
        public int SourceHeight { get; }

        public ModelInput(int targetWidth, int targetHeight, int sourceWidth, int sourceHeight)
        {
            // The shape is batch 1, then 3 channels, then height before width, e.g. 1x3x240x320
            // for the small settings.
            ImageData = new DenseTensor<float>(new[] { 1, 3, targetHeight, targetWidth });
            SourceWidth = sourceWidth;
            SourceHeight = sourceHeight;
        }

        internal static byte[] GetModel(string path)
        {
            // Reads a manifest resource from the assembly that defines SettingsSmall, so the name
            // must match that resource exactly.
            Stream fileArray = typeof(SettingsSmall).GetTypeInfo().Assembly.GetManifestResourceStream(path);
            MemoryStream ms = new MemoryStream();
            fileArray.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
