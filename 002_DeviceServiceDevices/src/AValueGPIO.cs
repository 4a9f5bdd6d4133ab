/*
 * Polls a switch input every 100 ms on a long-running task and turns each accepted press into a
 * door event, flipping IsDoorOpen and raising DoorOpened or DoorClosed. Start initialises the
 * hardware and starts the poller, and Stop cancels it and closes the device. LastButtonPress
 * drives both the debounce check and the open-door timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using NLog;

namespace DeviceService.Devices {
	public class AValueGPIO : iDoorSwitch, iDevice, iToggleSwitch {
		private GPIOWrapper io;
		public TimeSpan TimeOut { get; set; }
		public TimeSpan Debounce { get; set; }
		private readonly Logger logger = LogManager.GetCurrentClassLogger();
		CancellationTokenSource cts;
		TaskScheduler scheduler;
		Task poller;

		private DateTime LastButtonPress;
		public bool IsDoorOpen { get; set; }
		#region iDoorSwitch event implementation
		public event EventHandler DoorClosed;
		public event EventHandler DoorOpened;
		#endregion

		public AValueGPIO(int debounce, int timeOut) {
			io = new GPIOWrapper();
			cts = new CancellationTokenSource();
			scheduler = TaskScheduler.Default;
			// The task is built unstarted, and calling Start a second time would throw.
			poller = new Task(() => { DoorSwitchPoller(); }, cts.Token, TaskCreationOptions.LongRunning);
				
			// Zero selects a default: a debounce of 0 gives 1 s and a timeOut of 0 gives 60 s.
			Debounce = debounce == 0 ? TimeSpan.FromSeconds(1) : TimeSpan.FromSeconds(debounce);
			TimeOut = timeOut == 0 ? TimeSpan.FromSeconds(60) : TimeSpan.FromSeconds(timeOut);
		}

		public void Start() {
			io.Init();
			poller.Start();
		}

		private void DoorSwitchPoller() {
			byte state = io.GetInputs();
			IsDoorOpen = false;
			// Subtracting a negative span adds it, so with a Debounce of 1 s the first press
			// counts no sooner than 2 s after polling starts.
			LastButtonPress = (DateTime.UtcNow.Subtract(-Debounce));
			while(!cts.IsCancellationRequested) {
				try {
					// Only an exact 0xFE reading counts as a press.
					if(io.GetInputs() == 0xFE) {
						if(!IsDoorOpen && LastButtonPress.Add(Debounce) < DateTime.UtcNow) {
							DoorOpened?.Invoke(this, EventArgs.Empty);
							LastButtonPress = DateTime.UtcNow;
							IsDoorOpen = true;
						} else if(IsDoorOpen && LastButtonPress.Add(Debounce) < DateTime.UtcNow) {
							DoorClosed?.Invoke(this, EventArgs.Empty);
							LastButtonPress = DateTime.UtcNow;
							IsDoorOpen = false;
						}
					}

					// An open door with no press and no ResetTimeout call within TimeOut closes
					// automatically.
					if(IsDoorOpen && LastButtonPress.Add(TimeOut) < DateTime.UtcNow) {
						logger.Warn("AValueGPIO - Timeout reached without button press, exiting Operator Menu");
						DoorClosed?.Invoke(this, EventArgs.Empty);
						LastButtonPress = DateTime.UtcNow;
						IsDoorOpen = false;
					}

					cts.Token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(100));
				} catch(Exception ex) {
					// Any exception ends polling for good.
					logger.Error(ex, "AValueGPIO - Error when attempting to poll DoorSwitch - exiting poller");
					break;
				}
			}
		}
	
		public void ResetTimeout() {
			LastButtonPress = DateTime.UtcNow;
		}

		public bool Status() {
			return true;
		}

		public void Stop() {
			cts.Cancel();
			io.Close();
		}
	}
}
