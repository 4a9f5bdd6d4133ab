/*
 * Shows live camera frames and, when a cancelled shopping cart notification arrives, captures the
 * current frame as a snapshot. ViewLoaded checks the camera enabled setting (default true), then
 * subscribes to the camera's FrameChanged event and registers for the messenger notification.
 * ViewUnloaded undoes both. Each frame is converted and shown on the UI thread. A snapshot is
 * cloned and handed to ShowSnapshotViewModel. Unless it is the placeholder image, it is saved to
 * disk and can also be uploaded to the database, and then the snapshot dialog is requested.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Input;
using System.Windows.Media.Imaging;

using DatabaseService;
using DeviceService;
using DeviceService.Devices;
using Discover.Ui.Helpers;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;

using ConfigurationService;
using Discover.Ui.Model;
using Discover.Ui.View;

using NLog;

namespace Discover.Ui.ViewModel
{
	public class CameraViewModel : ViewModelBase
	{
		#region private fields
		private BitmapImage videoFrame;
		private iDeviceService deviceService;
		private iCamera camera;
		private AutoResetEvent takeNextTrigger;
		private iConfigurationService configurationService;
		private BitmapImage noCameraImage;
		#endregion

		#region Commands
		public ICommand ViewLoadedCommand { get; private set; }
		public ICommand ViewUnloadedCommand { get; private set; }
		#endregion

		#region Public Properties
		public BitmapImage VideoFrame
		{
			get { return videoFrame; }
			set
			{
				videoFrame = value;
				RaisePropertyChanged(nameof(VideoFrame));
			}
		}
		#endregion

		private Logger logger = LogManager.GetCurrentClassLogger();

		public CameraViewModel(iDeviceService deviceService, iConfigurationService configurationService)
		{
			this.deviceService = deviceService;
			this.configurationService = configurationService;
			ViewLoadedCommand = new RelayCommand(ViewLoaded, false);
			ViewUnloadedCommand = new RelayCommand(ViewUnloaded, false);
			this.takeNextTrigger = new AutoResetEvent(true);
			// Placeholder image taken from application resources; it is shown until the first
			// frame arrives and compared against when a snapshot is taken.
			this.noCameraImage = (BitmapImage)App.Current.FindResource("NoCameraImage");
		}

		private void ViewUnloaded()
		{
			// camera is assigned only in the enabled branch of ViewLoaded, which is also where
			// both subscriptions are made.
			if (camera != null)
			{
				camera.FrameChanged -= Camera_FrameChanged;
				this.MessengerInstance.Unregister<NotificationMessage<ShoppingCartCancelledMessage>>(this, TakeSnapShot);
			}
		}

		private void ViewLoaded()
		{
			if (configurationService.GetValue<bool>(SettingNames.CAMERAENABLED, true))
			{
				camera = deviceService.GetDevice<iCamera>();
				camera.FrameChanged += Camera_FrameChanged;
				VideoFrame = noCameraImage;
				this.MessengerInstance.Register<NotificationMessage<ShoppingCartCancelledMessage>>(this, TakeSnapShot);
			}
			else
			{
				this.videoFrame = null;
			}
		}

		private void Camera_FrameChanged(object sender, Bitmap bitmap)
		{
			try
			{
				// Invoke is synchronous, so the camera's event handler waits until the BitmapImage
				// is built and bound on the UI thread; exceptions thrown inside the lambda surface
				// here and are logged instead of reaching the camera.
				App.Current.Dispatcher.Invoke(()=> {
					VideoFrame = bitmap.ToBitmapImage();
				});
			}
			catch (Exception exception)
			{
				logger.Error(exception, "An exception was thrown by the camera");
			}
		}

		private void TakeSnapShot(NotificationMessage<ShoppingCartCancelledMessage> msg)
		{
			try
			{
				if (configurationService.GetValue<bool>(SettingNames.CAMERAENABLED, true))
				{
					// The clone keeps the snapshot fixed while later frames replace VideoFrame; if
					// no frame or placeholder was ever set, videoFrame is null and the resulting
					// exception is logged by the catch below.
					BitmapImage image = videoFrame.Clone();
					var svm = SimpleIoc.Default.GetInstance<ShowSnapshotViewModel>();
					svm.SetImageBrush(image);

					// When no real frame has arrived, the dialog still shows the placeholder but
					// nothing is written to disk or the database.
					if (!image.IsEqual(noCameraImage))
					{
						image.Save(configurationService.GetValue<string>(SettingNames.CAMERASNAPSHOTPATH));

						// Upload defaults to off; the record gets a fresh Guid id, which is handed
						// to the snapshot view model before SaveChanges runs.
						if (configurationService.GetValue<bool>(SettingNames.CAMERASNAPSHOTUPLOAD, false))
						{
							using (var db = new EfDbContext())
							{
								var dataFile = new DataFile
								{
									Id = Guid.NewGuid().ToString(),
									Data = image.ToBytes(),
									LastAccessed = DateTime.Now,
									Created = DateTime.Now
								};
								db.DataFiles.Add(dataFile);
								svm.SnapshotGuid = dataFile.Id;
								db.SaveChanges();
							}
						}
					}
				}
			}
			catch (Exception exception)
			{
				logger.Error(exception, "An exception was thrown while attempting to take a camera snapshot");
			}

			// The snapshot dialog is requested after an error too, and closes after 7000 ms (7 seconds).
			this.MessengerInstance.Send<NotificationMessage<DialogWindowMessage>>(
				new NotificationMessage<DialogWindowMessage>(
				new DialogWindowMessage()
				{
					UserControlType = typeof(ShowSnapshotControl),
					DialogTimeout = new DialogTimeoutMessage { Name = "DisplaySnapShot", Timeout = 7000 }
				}, @"TakeSnapshot"));
		}
	}
}
