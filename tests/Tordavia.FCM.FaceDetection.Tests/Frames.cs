using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace Tordavia.FCM.FaceDetection.Tests
{
    /// <summary>
    /// Test frames made from ../shared/testdata/astronaut.png (512 x 512, one face).
    /// </summary>
    internal static class Frames
    {
        public static Bitmap Astronaut() => new Bitmap(Path.Combine(AppContext.BaseDirectory, "astronaut.png"));

        /// <summary>
        /// Where the README puts the face in the 512 x 512 photo, scaled to a photo drawn at the given place.
        /// </summary>
        public static Rectangle FaceIn(Rectangle place) => new Rectangle(
            place.X + 178 * place.Width / 512, place.Y + 62 * place.Height / 512,
            91 * place.Width / 512, 111 * place.Height / 512);

        /// <summary>
        /// The box's centre lies in the middle third of the face and its width is near the face's.
        /// </summary>
        public static void AssertOnFace(Rectangle face, Rectangle box)
        {
            Assert.InRange(box.X + box.Width / 2, face.X + face.Width / 3, face.Right - face.Width / 3);
            Assert.InRange(box.Y + box.Height / 2, face.Y + face.Height / 3, face.Bottom - face.Height / 3);
            Assert.InRange(box.Width, face.Width * 3 / 4, face.Width * 4 / 3);
        }

        public static Image Decode(string base64) => Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));

        public static Bitmap Scaled(int size) => Canvas(size, size, new Rectangle(0, 0, size, size));

        /// <summary>
        /// A beige canvas with the photo drawn into each place, optionally through a colour matrix.
        /// </summary>
        public static Bitmap Canvas(int width, int height, params Rectangle[] places) => Canvas(width, height, null, places);

        public static Bitmap Canvas(int width, int height, ColorMatrix matrix, params Rectangle[] places)
        {
            var canvas = new Bitmap(width, height);
            using (var photo = Astronaut())
            using (var graphics = Graphics.FromImage(canvas))
            using (var attributes = new ImageAttributes())
            {
                graphics.Clear(Color.FromArgb(200, 170, 140));
                if (matrix != null)
                {
                    attributes.SetColorMatrix(matrix);
                }
                foreach (var place in places)
                {
                    graphics.DrawImage(photo, place, 0, 0, photo.Width, photo.Height, GraphicsUnit.Pixel, attributes);
                }
            }
            return canvas;
        }

        /// <summary>
        /// Multiplies each colour channel by the factor (clipped at 255).
        /// </summary>
        public static ColorMatrix Brightness(float factor) => new ColorMatrix(new[]
        {
            new[] { factor, 0, 0, 0, 0f }, new[] { 0, factor, 0, 0, 0f }, new[] { 0, 0, factor, 0, 0f },
            new[] { 0, 0, 0, 1, 0f }, new[] { 0, 0, 0, 0, 1f }
        });

        /// <summary>
        /// Turns every pixel grey by its luminance.
        /// </summary>
        public static ColorMatrix Grey() => new ColorMatrix(new[]
        {
            new[] { 0.3f, 0.3f, 0.3f, 0, 0 }, new[] { 0.59f, 0.59f, 0.59f, 0, 0 }, new[] { 0.11f, 0.11f, 0.11f, 0, 0 },
            new[] { 0, 0, 0, 1, 0f }, new[] { 0, 0, 0, 0, 1f }
        });
    }
}
