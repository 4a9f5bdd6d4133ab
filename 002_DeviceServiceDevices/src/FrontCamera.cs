using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using NLog;
using WebcamControl;
using Microsoft.Expression.Encoder.Devices;

namespace DeviceService.Devices
{
    public class FrontCamera : iCamera, iDevice
    {
        Logger logger = LogManager.GetCurrentClassLogger();
        Webcam kioskCamera;
        EncoderDevice encDevice;
        bool cameraStarted;
        const string snapshotPath = @"C:\KioskSnapshots";
        DirectoryInfo dirInfo;

        const string deviceName = "WebCamera";

        public event EventHandler<System.Drawing.Bitmap> FrameChanged;

        /// <summary>
        /// Instantiate a Webcamera 
        /// </summary>
        public FrontCamera()
        {
            // The webcam control is created and driven on the UI dispatcher thread, and an
            // exception thrown inside Invoke reaches the caller of the constructor.
            Application.Current.Dispatcher.Invoke(() =>
           {
               List<EncoderDevice> connectCameras = EncoderDevices.FindDevices(EncoderDeviceType.Video).ToList();

               // With no video devices nothing is thrown; the camera stays null and Start, Stop
               // and TakeSnapShot then do nothing.
               if (connectCameras.Any())
               {
                   if (connectCameras.Count > 1) logger.Warn("Multiple WebCameras detected, Selecting the first available device from the list");

                   encDevice = connectCameras.FirstOrDefault();

                   // FirstOrDefault only yields null here if the first listed device itself is
                   // null, since the list is known to be non-empty.
                   if (encDevice != null)
                   {
                       //Create snapshots directory if it doesn't exist
                       Directory.CreateDirectory(snapshotPath);
                       //Get directory info
                       dirInfo = new DirectoryInfo(snapshotPath);

                       kioskCamera = new Webcam() { VideoDevice = encDevice.Name };
                       kioskCamera.VidFormat = VideoFormat.mp4;
                       kioskCamera.PictureFormat = ImageFormat.Jpeg;
                       kioskCamera.ImageDirectory = snapshotPath;
                       kioskCamera.FrameChanged += (sender, frame) => FrameChanged?.Invoke(this, frame);
                   }
                   else
                   {
                       //Kiosk failed to find camera devices
                       throw new Exception("No available WebCamera detected");
                   }
               }
           });
        }

        /// <summary>
        /// Get a Webcamera instance
        /// </summary>
        /// <returns></returns>
        public Webcam GetCamera()
        {
            return kioskCamera;
        }

        /// <summary>
        /// Start capturing images from the web camera
        /// </summary>
        public void Start()
        {
            Application.Current.Dispatcher.Invoke(() =>
           {
               try
               {
                   if (kioskCamera != null)
                   {
                       kioskCamera.StartCapture();
                       // The flag is set only after StartCapture returns, so a failed start leaves
                       // it false and Stop skips the teardown.
                       cameraStarted = true;
                   }
               }
               catch (Exception ex)
               {
                   logger.Error(ex, "An unhandled exception occurred while trying to update the camera");
               }
           });
        }

        /// <summary>
        /// Stop capturing images from Web Camera
        /// </summary>
        public void Stop()
        {
            Application.Current.Dispatcher.Invoke(() =>
           {
               // Stop disposes the control and clears it, so this instance cannot capture again; a
               // later Start or TakeSnapShot does nothing.
               if (kioskCamera != null && cameraStarted)
               {
                   kioskCamera.StopCapture();
                   kioskCamera.Dispose();
                   kioskCamera = null;
                   cameraStarted = false;
               }
           });
        }

        /// <summary>
        /// Take a snapshot from the webcamera
        /// </summary>
        /// <returns>Brush with image</returns>
        public ImageBrush TakeSnapShot()
        {
            ImageBrush brush = null;

            try
            {
                // Get a snapshot image
                if (kioskCamera != null)
                {
                    //Take a snapshot
                    kioskCamera.TakeSnapshot();

                    //Get the latest image file from the snapshot directory
                    FileInfo latestImageInfo = (from f in dirInfo.GetFiles("*.jpeg") orderby f.CreationTime descending select f).FirstOrDefault();

                    //Create Bitmap image using the latest file image
                    //Use BitmapCacheOption.None because the file is being used by another process
                    BitmapImage newImage = new BitmapImage();
                    newImage.BeginInit();
                    newImage.CacheOption = BitmapCacheOption.None;
                    // The newest "*.jpeg" file by creation time is taken as the snapshot just
                    // saved; if none exists, this line throws and the method returns null.
                    newImage.UriSource = new Uri(latestImageInfo.FullName);
                    newImage.EndInit();

                    //Create a brush object and add Bitmap object into it
                    brush = new ImageBrush();
                    brush.ImageSource = newImage;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An exception was thrown while attempting to take a camera snapshot");
            }

            // Null is returned when there is no camera, after Stop, or when any step above fails.
            return brush;
        }

        /// <summary>
        /// Check if camera is capturing from device
        /// </summary>
        /// <returns>Camera status</returns>
        public bool Status()
        {
            // True only between a successful Start and the next Stop.
            return this.cameraStarted;
        }

    }
}
