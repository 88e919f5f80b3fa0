/*
 * Command-line example that loads the image named by the first argument and runs one detection,
 * cropping when --crop is given. It then prints the error code or every box with its score, and
 * saves the result image to the second argument.
 */
using System;
using System.Drawing;
using System.Linq;
using Tordavia.FCM.FaceDetection;

// Usage: dotnet run --project example -- INPUT OUTPUT [--crop]
if (args.Length < 2)
{
    Console.Error.WriteLine("usage: example INPUT OUTPUT [--crop]");
    return 2;
}

var crop = args.Contains("--crop");
using var detector = FaceDetectorFactory.NewInstance();
using var image = Image.FromFile(args[0]);
var result = await detector.DetectAsync(image, crop);

if (result.Error.HasValue)
{
    Console.WriteLine($"error: {result.Error.Value}");
}
else
{
    var box = result.MainBBox;
    Console.WriteLine($"main face: X={box.X} Y={box.Y} W={box.Width} H={box.Height} score={box.Prob}");
    foreach (var other in result.OtherBBoxes)
    {
        Console.WriteLine($"other face: X={other.X} Y={other.Y} W={other.Width} H={other.Height} score={other.Prob}");
    }
    Console.WriteLine($"base64 length: {result.ResultB64.Length}");
}

// This runs whether or not detection failed, so an output file is written in both cases.
result.SaveResultImage(args[1], debugInfo: true, debugText: true);
return 0;
