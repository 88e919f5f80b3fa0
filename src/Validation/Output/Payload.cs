/*
 * Estimates the decoded byte size of the base64 output and checks it against size bounds.
 */
using System.Linq;

namespace Tordavia.FCM.FaceDetection.Validation.Output
{
    public class Payload : IOutputValidator
    {
        private int _minPayloadSize;
        private int _maxPayloadSize;

        public Payload(int minPayloadSize, int maxPayloadSize)
        {
            _minPayloadSize = minPayloadSize;
            _maxPayloadSize = maxPayloadSize;
        }

        public ErrorCode? Validate(OutputValidationArgs args)
        {
            var base64 = args.Base64Image;
            var dataLength = base64.Length;
            // Only the last two characters are inspected, since base64 pads with at most two '='
            // signs.
            var endingChars = base64.Substring(dataLength - 2)
                .Count(c => c == '=');
            // Every 4 characters encode 3 bytes, minus one byte per padding sign. Example: 40
            // characters ending in "==" give 3 x 10 - 2 = 28 bytes.
            var sizeInBytes = 3 * (dataLength / 4.0f) - endingChars;

            if (sizeInBytes < _minPayloadSize)
            {
                return ErrorCode.ImagePayloadTooSmall;
            }

            if (sizeInBytes > _maxPayloadSize)
            {
                return ErrorCode.ImagePayloadTooBig;
            }

            return null;
        }
    }
}
