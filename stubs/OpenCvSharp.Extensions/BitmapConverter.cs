// Stand-in for OpenCvSharp4.Extensions' BitmapConverter: no registry here serves that package. It holds
// only the member the library calls, built on OpenCvSharp4's real Mat.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace OpenCvSharp.Extensions
{
    public static class BitmapConverter
    {
        /// <summary>
        /// Copies the bitmap's pixels into a new 8-bit, 3-channel Mat in OpenCV's B, G, R order.
        /// </summary>
        public static Mat ToMat(this Bitmap bitmap)
        {
            var area = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Format24bppRgb lays each pixel out in memory as B, G, R.
            var data = bitmap.LockBits(area, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            try
            {
                var mat = new Mat(bitmap.Height, bitmap.Width, MatType.CV_8UC3);
                var row = new byte[bitmap.Width * 3];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                    Marshal.Copy(row, 0, mat.Ptr(y), row.Length);
                }
                return mat;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
