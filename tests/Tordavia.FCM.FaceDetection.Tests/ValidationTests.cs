/*
 * These tests check the rules behind DetectAsync, one at a time. Some go end to end through Detect
 * with a default detector. Most build a single validator, CroppingService or config with explicit
 * limits and call it directly. The validators return an ErrorCode or null, and config errors are
 * thrown as ConfigurationException naming the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Threading.Tasks;
using Tordavia.FCM.FaceDetection.Cropping;
using Tordavia.FCM.FaceDetection.Exceptions;
using Tordavia.FCM.FaceDetection.Result;
using Tordavia.FCM.FaceDetection.Utils.Extensions;
using Tordavia.FCM.FaceDetection.Validation.Face;
using Tordavia.FCM.FaceDetection.Validation.Image;
using Tordavia.FCM.FaceDetection.Validation.Output;
using Tordavia.FCM.FaceDetection.Validation.Stability;
using Xunit;

namespace Tordavia.FCM.FaceDetection.Tests
{
    /// <summary>
    /// The rules, branches and error paths that DetectAsync rests on.
    /// </summary>
    public class ValidationTests
    {
        /// <summary>
        /// Detect takes ownership of the frame and disposes it after detection, so callers pass a
        /// newly made bitmap.
        /// </summary>
        private static async Task<Result.FaceDetectorResult> Detect(Bitmap frame)
        {
            using (var detector = FaceDetectorFactory.NewInstance())
            using (frame)
            {
                return await detector.DetectAsync(frame);
            }
        }

        // Minimums are checked before maximums, width before height before area.
        [Theory]
        [InlineData(200, 200, ErrorCode.ImageMinWidth)]
        [InlineData(400, 249, ErrorCode.ImageMinHeight)]
        [InlineData(2001, 2001, ErrorCode.ImageMaxWidth)]
        [InlineData(300, 2001, ErrorCode.ImageMaxHeight)]
        [InlineData(1500, 1500, ErrorCode.ImageMaxPixels)]
        public async Task DetectAsync_ImageOutOfSize_GivesItsCode(int width, int height, ErrorCode expected)
        {
            // The photo is stretched over the whole canvas, so only the size varies. For example,
            // 1500 x 1500 keeps both sides within 2000, yet its 2,250,000 pixels exceed the
            // default maximum area.
            var result = await Detect(Frames.Canvas(width, height, new Rectangle(0, 0, width, height)));

            Assert.Equal(expected, result.Error);
        }

        [Fact]
        public void ImageSize_SidesInRangeButTooFewPixels_GivesImageMinPixels()
        {
            // With the defaults the minimum area equals the minimum sides' product, so this needs its own limits.
            using var image = new Bitmap(300, 300);

            // 300 x 300 gives 90,000 pixels, below the first limit of 100000, while both sides lie
            // inside the 250 to 2000 limits.
            Assert.Equal(ErrorCode.ImageMinPixels, new ImageSize(100000, 2100000, 250, 2000, 250, 2000).Validate(image));
        }

        [Fact]
        public async Task DetectAsync_GreyFrameOrNoFace_IsRejected()
        {
            var whole = new Rectangle(0, 0, 1100, 1100);
            // Grey() sets R = G = B everywhere. A 600 x 600 canvas given no places holds only the
            // beige fill, so no face is found.
            Assert.Equal(ErrorCode.GrayScale, (await Detect(Frames.Canvas(1100, 1100, Frames.Grey(), whole))).Error);
            Assert.Equal(ErrorCode.NoFace, (await Detect(Frames.Canvas(600, 600))).Error);
        }

        [Theory]
        [InlineData("original", ErrorCode.FaceTooSmall)]
        [InlineData("close-up", ErrorCode.FaceTooBig)]
        [InlineData("at the edge", ErrorCode.NoAreaAroundFace)]
        [InlineData("two faces", ErrorCode.MultiFace)]
        [InlineData("dark", ErrorCode.BrightnessTooLow)]
        [InlineData("bright", ErrorCode.BrightnessTooHigh)]
        public async Task DetectAsync_FaceFailingACheck_GivesItsCode(string frame, ErrorCode expected)
        {
            var whole = new Rectangle(0, 0, 1100, 1100);
            // The cases are as follows. "original" is the unscaled photo, whose face is about 91
            // pixels wide. "close-up" scales the photo by 3 to fill a small frame. "at the edge"
            // shifts the photo left by 360, leaving the face about 22 pixels from the border. "two
            // faces" draws two copies. "dark" and "bright" scale every channel by 0.3 and 1.5.
            var made = frame switch
            {
                "original" => Frames.Astronaut(),
                "close-up" => Frames.Canvas(450, 510, new Rectangle(-450, -180, 1536, 1700)),
                "at the edge" => Frames.Canvas(1100, 1100, new Rectangle(-360, 0, 1100, 1100)),
                "two faces" => Frames.Canvas(1900, 1100, whole, new Rectangle(800, 0, 1100, 1100)),
                "dark" => Frames.Canvas(1100, 1100, Frames.Brightness(0.3f), whole),
                _ => Frames.Canvas(1300, 1300, Frames.Brightness(1.5f), new Rectangle(0, 0, 1300, 1300)),
            };

            var result = await Detect(made);

            Assert.Equal(expected, result.Error);
            // A failed face check still reports the detected main box.
            Assert.NotNull(result.MainBBox);
        }

        // Main face area (0,0)-(1000,1000); other faces above 200 pixels that lie more than 30% inside it count.
        [Theory]
        [InlineData(500, 500, 10, 20, false)]
        [InlineData(500, 500, 15, 14, true)]
        [InlineData(1200, 0, 100, 100, false)]
        [InlineData(970, 0, 100, 100, false)]
        [InlineData(969, 0, 100, 100, true)]
        public void MultiFaceInArea_CountsOnlyLargeOverlappingFaces(int x, int y, int width, int height, bool multiFace)
        {
            // The face size is its area. 10 x 20 = 200 is not above 200, but 15 x 14 = 210 is. At
            // x = 970 the box keeps 30 of its 100 columns inside, which is 30% and not more, so it
            // passes. At x = 969 it keeps 31%, so it counts.
            var args = new FaceValidationArgs
            {
                ResultFaceArea = new Rectangle(0, 0, 1000, 1000),
                OtherFaces = new[] { new BBox(new Rectangle(x, y, width, height), 0.99f) }
            };

            Assert.Equal(multiFace ? ErrorCode.MultiFace : (ErrorCode?)null, new MultiFaceInArea(200, 0.3f).Validate(args));
        }

        [Fact]
        public void MultiFace_RefusesAnySecondFace()
        {
            // Any entry in OtherFaces fails, even 1 x 1, with no size or overlap test. An empty
            // array passes.
            var validator = new MultiFace();

            Assert.Null(validator.Validate(new FaceValidationArgs { OtherFaces = new BBox[0] }));
            Assert.Equal(ErrorCode.MultiFace, validator.Validate(new FaceValidationArgs
            {
                OtherFaces = new[] { new BBox(new Rectangle(0, 0, 1, 1), 0.9f) }
            }));
        }

        // Both thresholds are exclusive: a face exactly at one fails.
        [Theory]
        [InlineData(50, ErrorCode.BrightnessTooLow)]
        [InlineData(120, null)]
        [InlineData(200, ErrorCode.BrightnessTooHigh)]
        public void Brightness_FailsAtOrPastItsThresholds(int value, ErrorCode? expected)
        {
            // A uniform grey fill puts the face's brightness at the fill value, so 50 and 200 sit
            // exactly on the thresholds.
            using var face = new Bitmap(40, 40);
            using (var graphics = Graphics.FromImage(face))
            {
                graphics.Clear(Color.FromArgb(value, value, value));
            }

            Assert.Equal(expected, new Brightness(50, 200).Validate(new FaceValidationArgs { FaceImage = face }));
        }

        // Bytes are 3 per 4 characters less one per '=' of padding.
        [Theory]
        [InlineData(33336, "", null)]
        [InlineData(33336, "==", ErrorCode.ImagePayloadTooSmall)]
        [InlineData(40000, "", null)]
        [InlineData(40004, "", ErrorCode.ImagePayloadTooBig)]
        public void Payload_SizeFromLengthAndPadding(int length, string padding, ErrorCode? expected)
        {
            // For example, 33336 characters give 25002 bytes, which passes the minimum of 25001,
            // while "==" drops that to 25000. 40000 characters give 30000 bytes, the maximum
            // allowed, and 40004 give 30003.
            var base64 = new string('A', length - padding.Length) + padding;

            Assert.Equal(expected, new Payload(25001, 30000).Validate(new OutputValidationArgs { Base64Image = base64 }));
        }

        // A 1000 x 800 image and a margin of half the face's side.
        [Theory]
        [InlineData(400, 300, 100, 200, 250, 200, 400, 400)]
        [InlineData(20, 300, 100, 200, 0, 200, 255, 400)]
        [InlineData(400, 50, 200, 200, 300, 0, 400, 350)]
        [InlineData(880, 700, 100, 100, 830, 650, 170, 150)]
        public void SelectFaceArea_SquaresAddsMarginsAndKeepsInsideTheImage(
            int x, int y, int width, int height, int areaX, int areaY, int areaWidth, int areaHeight)
        {
            // For example, a 100 x 200 face at (400, 300) is squared to 200 at x = 350, then
            // widened by a margin of 100 to (250, 200, 400, 400). A face at (880, 700) grows to
            // (830, 650, 200, 200), and that area is clipped to the 1000 x 800 image.
            using var image = new Bitmap(1000, 800);

            var area = new CroppingService(0.5f).SelectFaceArea(image, new Rectangle(x, y, width, height));

            Assert.Equal(new Rectangle(areaX, areaY, areaWidth, areaHeight), area);
        }

        [Fact]
        public void StabilityValidator_MovedFace_StartsTheRunAgain()
        {
            // The moved box shares only 140 of its 200 columns with the old one, well short of
            // 0.9. So the third call restarts the count, and the stable run completes only on the
            // fifth.
            var validator = new StabilityValidator(3, 0.9f);
            var here = new BBox(new Rectangle(100, 100, 200, 200), 0.99f);
            var moved = new BBox(new Rectangle(160, 100, 200, 200), 0.99f);

            var errors = new[] { here, here, moved, moved, moved }.Select(validator.Validate);

            Assert.Equal(new ErrorCode?[] { ErrorCode.FaceNotStable, ErrorCode.FaceNotStable, ErrorCode.FaceNotStable, ErrorCode.FaceNotStable, null }, errors);
        }

        /// <summary>
        /// Each case sets one field just past its bound: a margin below 0.2, stable frames above
        /// 12, or a relative face size above 0.6. The next test shows the bounds themselves pass.
        /// </summary>
        public static IEnumerable<object[]> JustPastABound => new[]
        {
            new object[] { nameof(IConfig.CroppingRelativeMargin), (Action<DefaultConfig>)(c => c.CroppingRelativeMargin = 0.19f) },
            new object[] { nameof(IConfig.NumberStableFrames), (Action<DefaultConfig>)(c => c.NumberStableFrames = 13) },
            new object[] { nameof(IConfig.MaxFaceRelativeSize), (Action<DefaultConfig>)(c => c.MaxFaceRelativeSize = 0.61f) },
        };

        [Theory]
        [MemberData(nameof(JustPastABound))]
        public void Config_PastABound_NamesTheField(string field, Action<DefaultConfig> set)
        {
            var config = new DefaultConfig();
            set(config);

            Assert.Equal(field, Assert.Throws<ConfigurationException>(() => config.Validate()).FieldName);
        }

        [Fact]
        public void Config_AtTheBoundsPasses_AndTheFirstBadFieldIsReported()
        {
            new DefaultConfig { CroppingRelativeMargin = 0.2f, NumberStableFrames = 12, MaxFaceRelativeSize = 0.6f }.Validate();

            var config = new DefaultConfig { GrayScaleThreshold = 0, NumberStableFrames = 0 };
            // Both fields are out of range, but only GrayScaleThreshold is reported, so Validate
            // stops at the first failing field and checks that field first.
            Assert.Equal(nameof(IConfig.GrayScaleThreshold), Assert.Throws<ConfigurationException>(() => config.Validate()).FieldName);
        }
    }
}
