/*
 * These tests drive the detector end to end through FaceDetectorFactory, each building its own
 * detector and disposing it with using. The frames come from Frames, which draws the 512 x 512
 * astronaut photo onto a beige canvas. Most tests use the photo stretched to 1100 x 1100, which
 * the default detector accepts on its first call. Results are judged by their error code, boxes,
 * base64 JPEG payload and the colours of drawn pixels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tordavia.FCM.FaceDetection.Cropping;
using Tordavia.FCM.FaceDetection.Exceptions;
using Xunit;

namespace Tordavia.FCM.FaceDetection.Tests
{
    /// <summary>
    /// One test a job, through FaceDetectorFactory as a caller uses it.
    /// </summary>
    public class FaceDetectorTests
    {
        /// <summary>
        /// FaceIn maps the photo's face box into this rectangle, for example X = 178 * 1100 / 512 =
        /// 382 with integer division.
        /// </summary>
        private static readonly Rectangle Whole1100 = new Rectangle(0, 0, 1100, 1100);

        [Fact]
        public void NewInstance_BuildsWithTheDefaults_AndRejectsASettingOutOfRange()
        {
            using (var detector = FaceDetectorFactory.NewInstance())
            {
                Assert.NotNull(detector);
            }
            // NewInstance throws for a config out of range, and FieldName holds the property's
            // name, so it compares with nameof.
            var error = Assert.Throws<ConfigurationException>(
                () => FaceDetectorFactory.NewInstance(new DefaultConfig { NumberStableFrames = 0 }));
            Assert.Equal(nameof(IConfig.NumberStableFrames), error.FieldName);
        }

        [Fact]
        public async Task DetectAsync_FaceFrame_PassesWithOneBoxOnTheFaceAndTheFrameAsJpeg()
        {
            using var detector = FaceDetectorFactory.NewInstance();
            using var frame = Frames.Scaled(1100);

            var result = await detector.DetectAsync(frame);

            Assert.Null(result.Error);
            // The check is tolerant: the box centre must fall in the middle third of the expected
            // face, and its width within 3/4 to 4/3 of the face's width.
            Frames.AssertOnFace(Frames.FaceIn(Whole1100), result.MainBBox.Rectangle);
            // Overlapping candidates of the one face are merged, and its score passes Medium's 0.95.
            Assert.Empty(result.OtherBBoxes);
            Assert.InRange(result.MainBBox.Prob, 0.95f, 1f);
            using var jpeg = Frames.Decode(result.ResultB64);
            Assert.Equal(ImageFormat.Jpeg, jpeg.RawFormat);
            // Without cropping, the payload keeps the full frame size of 1100 x 1100.
            Assert.Equal(frame.Size, jpeg.Size);
        }

        [Fact]
        public async Task DetectAsync_WithCrop_GivesTheFaceAreaWithItsMargin()
        {
            using var detector = FaceDetectorFactory.NewInstance();
            using var frame = Frames.Scaled(1100);

            var result = await detector.DetectAsync(frame, crop: true);

            Assert.Null(result.Error);
            // The box widened to a square by its height, plus half of that on every side.
            var box = result.MainBBox;
            // For example, with a box at X = 380, Y = 130, W = 100, H = 120: left = 380 - 10 - 60
            // = 310, top = 130 - 60 = 70 and side = 240. This holds only while the area stays
            // clear of the frame edges.
            var left = box.X - (box.Height - box.Width) / 2 - box.Height / 2;
            var top = box.Y - box.Height / 2;
            var side = box.Height * 2;
            Assert.Equal(new Size(side, side), result.Image.Size);
            using var jpeg = Frames.Decode(result.ResultB64);
            Assert.Equal(new Size(side, side), jpeg.Size);
            // The box centre is moved into crop coordinates and compared with the same point in
            // the frame, with a tolerance of 8 per channel. This shows the crop comes from the
            // right place, not just that it has the right size.
            var inCrop = ((Bitmap)result.Image).GetPixel(box.X - left + box.Width / 2, box.Y - top + box.Height / 2);
            var inFrame = frame.GetPixel(box.X + box.Width / 2, box.Y + box.Height / 2);
            Assert.InRange(inCrop.R - inFrame.R, -8, 8);
            Assert.InRange(inCrop.G - inFrame.G, -8, 8);
        }

        [Fact]
        public async Task DetectAsync_NeedsItsStableFrames_AndCountsAgainAfterASuccess()
        {
            // With three stable frames needed, calls 1 and 2 give FaceNotStable, call 3 passes and
            // call 4 fails again because the count restarts after a success.
            using var detector = FaceDetectorFactory.NewInstance(new DefaultConfig { NumberStableFrames = 3 });
            using var frame = Frames.Scaled(1100);

            var results = new List<Result.FaceDetectorResult>();
            for (int i = 0; i < 4; i++)
            {
                results.Add(await detector.DetectAsync(frame));
            }

            Assert.Equal(
                new ErrorCode?[] { ErrorCode.FaceNotStable, ErrorCode.FaceNotStable, null, ErrorCode.FaceNotStable },
                results.Select(r => r.Error));
            Assert.Equal("", results[0].ResultB64);
            Assert.NotEmpty(results[2].ResultB64);
        }

        [Fact]
        public async Task DetectAsync_CancelledToken_Throws()
        {
            using var detector = FaceDetectorFactory.NewInstance();
            using var frame = Frames.Scaled(1100);

            // A token that is already cancelled makes the call throw. ThrowsAnyAsync also accepts
            // subclasses such as TaskCanceledException.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(
                () => detector.DetectAsync(frame, cancellationToken: new CancellationToken(true)));
        }

        [Fact]
        public async Task SaveResultImage_WritesAJpeg_WithTheBoxWhenAsked()
        {
            using var detector = FaceDetectorFactory.NewInstance();
            using var frame = Frames.Scaled(1100);
            var result = await detector.DetectAsync(frame);
            var box = result.MainBBox;
            var plainFile = Path.GetTempFileName();
            var debugFile = Path.GetTempFileName();

            result.SaveResultImage(plainFile);
            result.SaveResultImage(debugFile, debugInfo: true);

            using (var plain = new Bitmap(plainFile))
            using (var debug = new Bitmap(debugFile))
            {
                Assert.Equal(ImageFormat.Jpeg, plain.RawFormat);
                Assert.Equal(result.Image.Size, plain.Size);
                // This probes the middle of the box's left edge, where debugInfo draws the lime
                // outline. Without it the photo shows there. IsNear allows for JPEG shifting the
                // colours.
                Assert.False(IsNear(Color.Lime, plain.GetPixel(box.X, box.Y + box.Height / 2)));
                Assert.True(IsNear(Color.Lime, debug.GetPixel(box.X, box.Y + box.Height / 2)));
            }
            File.Delete(plainFile);
            File.Delete(debugFile);
        }

        [Fact]
        public async Task DrawFaces_DrawsTheMainBoxLimeAndOthersYellow_OnACopy()
        {
            using var detector = FaceDetectorFactory.NewInstance();
            // The frame is 1900 wide with 1100-square copies at x = 0 and x = 800, so Single
            // throws unless exactly one other face is reported.
            using var frame = Frames.Canvas(1900, 1100, Whole1100, new Rectangle(800, 0, 1100, 1100));
            var result = await detector.DetectAsync(frame);
            var main = result.MainBBox;
            var other = result.OtherBBoxes.Single();

            // Exact ARGB matches are possible because the drawing is read back directly. The last
            // assert shows that result.Image stays unmarked.
            using var drawn = (Bitmap)result.DrawFaces();

            Assert.Equal(Color.Lime.ToArgb(), drawn.GetPixel(main.X, main.Y + main.Height / 2).ToArgb());
            Assert.Equal(Color.Yellow.ToArgb(), drawn.GetPixel(other.X, other.Y + other.Height / 2).ToArgb());
            Assert.NotEqual(Color.Lime.ToArgb(), ((Bitmap)result.Image).GetPixel(main.X, main.Y + main.Height / 2).ToArgb());
        }

        [Fact]
        public async Task DrawResultFace_DrawsTheBoxWhereTheFaceIsInTheResultImage()
        {
            using var detector = FaceDetectorFactory.NewInstance();
            using var frame = Frames.Scaled(1100);
            var cropped = await detector.DetectAsync(frame, crop: true);
            var main = cropped.MainBBox;
            // This recomputes the crop area with the default margin, so the main box, which is in
            // frame coordinates, can be shifted into crop coordinates.
            var area = new CroppingService(new DefaultConfig().CroppingRelativeMargin).SelectFaceArea(frame, main.Rectangle);

            using (var drawn = (Bitmap)cropped.DrawResultFace())
            {
                var edge = new Point(main.X - area.X, main.Y - area.Y + main.Height / 2);
                Assert.Equal(Color.Lime.ToArgb(), drawn.GetPixel(edge.X, edge.Y).ToArgb());
                Assert.NotEqual(Color.Lime.ToArgb(), ((Bitmap)cropped.Image).GetPixel(edge.X, edge.Y).ToArgb());
            }

            // A face check that fails leaves the whole frame as the result image, so the box is not shifted.
            using var small = Frames.Astronaut();
            // The 512 x 512 photo fails with FaceTooSmall, so the box is checked at its frame
            // position.
            var rejected = await detector.DetectAsync(small, crop: true);
            Assert.Equal(ErrorCode.FaceTooSmall, rejected.Error);
            using (var drawn = (Bitmap)rejected.DrawResultFace())
            {
                var box = rejected.MainBBox;
                Assert.Equal(Color.Lime.ToArgb(), drawn.GetPixel(box.X, box.Y + box.Height / 2).ToArgb());
            }
        }

        /// <summary>
        /// Each of R, G and B must differ by less than 80. This is used on pixels read back from
        /// saved JPEG files, whose colours are not exact.
        /// </summary>
        private static bool IsNear(Color expected, Color actual) =>
            Math.Abs(expected.R - actual.R) < 80 && Math.Abs(expected.G - actual.G) < 80 && Math.Abs(expected.B - actual.B) < 80;
    }
}
