/*
 * Runs a once-per-second countdown that tracks which registered activity holds focus and raises
 * timeout events for the host. The service listens to each added activity's Completed event, so
 * finishing an activity hands focus to the next unfinished one or back to IdleActivity. Focus
 * changes decide which of two counters runs: a focused activity with HasTimer arms the session
 * countdown, and anything else arms the idle countdown and clears the session one. Reported user
 * activity restarts the countdown, and a session timeout completes every activity and returns
 * focus to IdleActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using NLog;
using System.Diagnostics;

namespace SessionService
{
    public class SessionService : iSessionService
    {

        static readonly string SERVICE_NAME = "Session Service";
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Ticks every 1000 ms once Start attaches MainTimerElapsed; each tick takes one second off
        /// whichever counter is above zero.
        /// </summary>
        private Timer timer;
        private readonly ConfigurationService.iConfigurationService configurationService;

        // Seconds
        private int sessionTimeout;

        // Seconds
        private int sessionIdleTimeout;

        /// <summary>
        /// Kept in insertion order; Complete relies on this order to pick the next unfinished
        /// activity to focus.
        /// </summary>
        private List<iSessionActivity> activities;

        public event EventHandler SessionTimeout;
        /// <summary>
        /// Carries the seconds left and is raised on each tick while that count is between 1 and
        /// sessionWarningTimeout.
        /// </summary>
        public event EventHandler<int> SessionTimeoutWarning;
        public event EventHandler SessionIdleTimeout;
        public event EventHandler<string> SessionActivityDetected;
        public event EventHandler<ActivityAlert> SessionActivityAlert;

        /// <summary>
        /// A value of zero means this countdown is off, and the tick handler then skips it.
        /// </summary>
        public int CurrentSessionCounter { get; private set; }
        public int CurrentIdleTimerCounter { get; private set; }

        /// <summary>
        /// Takes focus on Start, after a session timeout and when no unfinished activity is left;
        /// it must be set before Start, since SwitchFocus reads it.
        /// </summary>
        public iSessionActivity IdleActivity { get; set; }

        private readonly int sessionWarningTimeout = 10;

        public SessionService(ConfigurationService.iConfigurationService configurationService)
        {
            activities = new List<iSessionActivity>();
            timer = new System.Timers.Timer(1000);
            this.configurationService = configurationService;
        }

        public void Stop()
        {
            logger.Info("Session Service Stopped - Timer Stopped");
            // Detaching here keeps a later Start, which attaches the handler again, from running
            // the tick logic twice per second.
            timer.Elapsed -= MainTimerElapsed;
            timer.Stop();
            // Completes and unfocuses every activity but leaves both counters as they are.
            StopActivities();
        }

        public void Start()
        {
            // Settings are read again on every Start, with 120 and 180 passed to GetValue as
            // fallback values.
            sessionTimeout = configurationService.GetValue(ConfigurationService.SettingNames.SESSIONTIMEOUT, 120);
            sessionIdleTimeout = configurationService.GetValue("ScreenSaverTimeout", 180);
            logger.Info($"SessionService Start - Timeout: {sessionTimeout} IdleTimeout: {sessionIdleTimeout} - Starting clock");

            timer.Elapsed += MainTimerElapsed;
            timer.Start();
            SwitchFocus(this.IdleActivity);
        }

        public void AddActivity(iSessionActivity activity)
        {
            activities.Add(activity);
            // Subscribing lets an activity finish on its own and still have focus handed on
            // through Complete.
            activity.Completed += Activity_Completed;
        }

        private void Activity_Completed(object sender, EventArgs e)
        {
            Complete((iSessionActivity)sender);
        }

        public T GetActivity<T>(bool switchFocus = true) where T: iSessionActivity
        {
            return (T)GetActivity(typeof(T), switchFocus);
        }

        public iSessionActivity GetActivity(Type type, bool switchFocus = true)
        {
            logger.Info($"SessionService GetActivity - Retreiving Activity of Type {type}");
            // Matches on interfaces the runtime type implements, so a class type never matches;
            // with several matches the earliest added wins, and with none the activity is null and
            // the IsFocused check below throws.
            var activity = activities.Where(x => x.GetType().GetInterfaces().Contains(type)).FirstOrDefault();
            // An activity that already has focus is returned untouched, so its counters are not
            // reset.
            if(!activity.IsFocused)
            {
                if(switchFocus)
                {
                    SwitchFocus(activity);
                }
                else
                {
                    logger.Info($"SessionService GetActivity - {type} Retrieved w/o switching focus (switchFocus=false)");
                }
            }
            else
            {
                logger.Info($"SessionService GetActivity - {type} Retrieved w/o switching focus (IsFocused=true)");

            }
            return activity;
        }

       

        public void ActivityDetected(object sender, string message)
        {
            logger.Info($"SessionService: Activity Detected from {sender.GetType()}, Resetting Timer (Message:{message})");
            // Listeners are told before the reset, so they see the counters as they stood before
            // this activity.
            SessionActivityDetected?.Invoke(this, message);
            ResetSessionTimer();
        }

        public void ActivityAlert(string subject, string body = "")
        {
            SessionActivityAlert?.Invoke(this, new ActivityAlert() { Subject = subject, Body = body });
        }

        private void MainTimerElapsed(object sender, EventArgs e)
        {
            // Example with sessionTimeout 120: after 110 ticks the counter is 10 and warnings fire
            // with 10, 9 down to 1; the 120th tick brings it to 0 and raises SessionTimeout
            // instead.
            if (CurrentSessionCounter > 0)
            {
                Trace.WriteLine("SessionCounter " + CurrentSessionCounter + "/" + sessionTimeout);
                CurrentSessionCounter--;

                if (CurrentSessionCounter < 1)
                {
                    SessionTimeout?.Invoke(this, EventArgs.Empty);
                    // Refocusing IdleActivity also rearms one of the counters for the next
                    // session.
                    ResetActivities();
                    logger.Warn(SERVICE_NAME + " - SessionTimeoutElapsed - Session Timeout has occurred, firing session timeout event");
                }

                // Send a warning 10 seconds from the SessionTimeout
                else if (CurrentSessionCounter <= sessionWarningTimeout)
                {
                    SessionTimeoutWarning?.Invoke(this, CurrentSessionCounter);
                }
            }

            if (CurrentIdleTimerCounter > 0)
            {
                Trace.WriteLine("SessionIdleCounter " + CurrentIdleTimerCounter + "/" + sessionIdleTimeout);
                CurrentIdleTimerCounter--;

                // The counter stays at zero after firing, so SessionIdleTimeout fires once until
                // something rearms it.
                if (CurrentIdleTimerCounter < 1)
                {
                    SessionIdleTimeout?.Invoke(this, EventArgs.Empty);
                    logger.Warn(SERVICE_NAME + " - SessionIdleTimeout - Session Idle Timeout has occurred, firing session idle timeout event");
                }
            }
        }

        public void ResetSessionTimer()
        {
            logger.Info($"SessionService ResetSessionTimer - Current session {CurrentSessionCounter}/{sessionTimeout} seconds remaining");

            // Only one counter is left running, chosen by whether the focused activity HasTimer;
            // with nothing focused the idle countdown is chosen.
            var focusedActivity = activities.Where(x => x.IsFocused == true).FirstOrDefault();

            if(focusedActivity != null && focusedActivity.HasTimer)
            {
                CurrentSessionCounter = sessionTimeout;
                CurrentIdleTimerCounter = 0;
            }
            else
            {
                CurrentIdleTimerCounter = sessionIdleTimeout;
                CurrentSessionCounter = 0;
            }
        }

        public void StopSessionTimer()
        {
            CurrentSessionCounter = 0;
        }

        public void ResetActivities()
        {
            StopActivities();
            SwitchFocus(this.IdleActivity);
        }

        private void StopActivities()
        {
            Trace.WriteLine(ToString());
            activities.ForEach(x => {
                // Completed activities are skipped so Complete is not called on them twice.
                if (!x.IsCompleted) { x.Complete(); };
                if (x.IsFocused) { x.Unfocus(); };
            });
        }

        // This is called after activities complete, directly 
        public void Complete(iSessionActivity sessionActivity, Type nextFocus = null)
        {
            // Runs both for an activity's Completed event and for direct callers.
            sessionActivity.Complete();
            sessionActivity.Unfocus();

            // Focus moves only when nothing holds it, so finishing a background activity leaves
            // the focused one in place.
            if (!activities.Where(x => x.IsFocused).Any())
            {
                var uncomplete = activities.Where(x => !x.IsCompleted).FirstOrDefault();
                if(uncomplete != null)
                {
                    // Focus is called directly rather than through SwitchFocus, so the counters
                    // are not rearmed for this activity.
                    uncomplete.Focus();
                }
                else
                {
                    SwitchFocus(this.IdleActivity);
                }
            }

        }
        

        private void SwitchFocus(iSessionActivity sessionActivity)
        {
            logger.Info($"SessionService SwitchFocus - Setting Focus to {sessionActivity.GetType()}");

            if(!sessionActivity.IsFocused)
            {
                // Unfocusing every other registered activity first keeps at most one of them
                // focused.
                activities.ForEach(x => { if (x.IsFocused) { x.Unfocus(); } });
                sessionActivity.Focus();
            }
            else
            {
                logger.Info($"SessionService SwitchFocus - {sessionActivity.GetType()} already has focus");
            }

            // The counters are rearmed even when focus did not change.
            if(!sessionActivity.HasTimer)
            {
                logger.Info("SessionService SwitchFocus - " + sessionActivity.GetType().ToString() + " Does not have timer - disabling SessionTimeout");
                CurrentIdleTimerCounter = sessionIdleTimeout;
                CurrentSessionCounter = 0;
            }
            else
            {
                logger.Info("SessionService SwitchFocus - " + sessionActivity.GetType().ToString() + " Has timer - resetting SessionTimeout");
                // If the activity is registered, ResetSessionTimer finds it focused and arms the
                // session countdown; otherwise it falls to the idle countdown.
                ResetSessionTimer();
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine($"SessionService - Timer Running: {timer.Enabled} Timeout: {sessionTimeout}");

            // Focused activities sort first, then unfinished before finished, since false orders
            // before true.
            activities.OrderByDescending(x => x.IsFocused).ThenBy(x => x.IsCompleted).ToList().ForEach( x => {
                sb.AppendLine($"{x.GetType()}: Focused: {x.IsFocused} IsCompleted: {x.IsCompleted}");
            });

            return sb.ToString();
        }

    }
}
