/*
 * Carries the encoded output string to the output validators.
 */
namespace Tordavia.FCM.FaceDetection.Validation.Output
{
    public class OutputValidationArgs
    {
        public string Base64Image { get; set; }
    }
}
