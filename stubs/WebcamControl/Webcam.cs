// Stand-in for the WebcamControl library's Webcam (the front camera's capture control) and for
// the Expression Encoder device list. With no camera driver here, the stand-in camera draws its
// own frames (the device name and the time), raises them through FrameChanged while capturing,
// and saves the current frame to ImageDirectory on TakeSnapshot.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;

namespace WebcamControl
{
    public enum VideoFormat { wmv, mp4 }

    public class Webcam : IDisposable
    {
        public string VideoDevice { get; set; }
        public VideoFormat VidFormat { get; set; }
        public ImageFormat PictureFormat { get; set; }
        public string ImageDirectory { get; set; }

        /// <summary>
        /// A new frame every 100 ms while capturing.
        /// </summary>
        public event EventHandler<Bitmap> FrameChanged;

        private Timer timer;
        private Bitmap currentFrame;

        public void StartCapture()
        {
            timer = new Timer(_ => NextFrame(), null, 0, 100);
        }

        public void StopCapture()
        {
            timer?.Dispose();
            timer = null;
        }

        public void TakeSnapshot()
        {
            var frame = currentFrame ?? Draw();
            var extension = PictureFormat?.Equals(ImageFormat.Jpeg) != false ? "jpeg" : PictureFormat.ToString().ToLowerInvariant();
            frame.Save(Path.Combine(ImageDirectory, $"Snapshot-{DateTime.Now:yyyyMMddHHmmssfff}.{extension}"), PictureFormat ?? ImageFormat.Jpeg);
        }

        public void Dispose()
        {
            StopCapture();
        }

        private void NextFrame()
        {
            currentFrame = Draw();
            FrameChanged?.Invoke(this, (Bitmap)currentFrame.Clone());
        }

        private Bitmap Draw()
        {
            var bitmap = new Bitmap(640, 480);
            using (var graphics = Graphics.FromImage(bitmap))
            using (var font = new Font(FontFamily.GenericSansSerif, 24))
            {
                graphics.Clear(Color.DimGray);
                graphics.DrawString($"{VideoDevice}\n{DateTime.Now:HH:mm:ss.f}", font, Brushes.White, 20, 20);
            }
            return bitmap;
        }
    }
}

namespace Microsoft.Expression.Encoder.Devices
{
    public enum EncoderDeviceType { Video, Audio }

    public class EncoderDevice
    {
        public string Name { get; set; }
    }

    public static class EncoderDevices
    {
        /// <summary>
        /// The stand-in camera is the one video device.
        /// </summary>
        public static IEnumerable<EncoderDevice> FindDevices(EncoderDeviceType type)
        {
            return type == EncoderDeviceType.Video ? new[] { new EncoderDevice { Name = "Stand-in WebCamera" } } : new EncoderDevice[0];
        }
    }
}
