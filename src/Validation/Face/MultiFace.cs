/*
 * Reports MultiFace when any other face was detected, regardless of its size or position.
 */
using System.Linq;

namespace Tordavia.FCM.FaceDetection.Validation.Face
{
    public class MultiFace : IFaceValidator
    {
        public ErrorCode? Validate(FaceValidationArgs args)
        {
            if (args.OtherFaces.Count() > 0)
            {
                return ErrorCode.MultiFace;
            }

            return null;
        }
    }
}
