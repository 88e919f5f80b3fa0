/*
 * Reasons that the image, face, stability and output validators can report through their nullable
 * ErrorCode results.
 */
namespace Tordavia.FCM.FaceDetection
{
    public enum ErrorCode
    {
        NoFace,
        MultiFace,
        GrayScale,
        BrightnessTooLow,
        BrightnessTooHigh,
        FaceTooSmall, 
        FaceTooBig,
        NoAreaAroundFace,
        ImageMinPixels,
        ImageMaxPixels,
        ImageMinWidth,
        ImageMaxWidth,
        ImageMinHeight,
        ImageMaxHeight,
        ImagePayloadTooSmall,
        ImagePayloadTooBig,
        FaceNotStable
    }
}
