/*
 * Public surface of the session service: timeout and activity events, activity registration and
 * lookup, and the calls that start, stop and reset the countdowns.
 */
using System;

namespace SessionService
{
    public interface iSessionService
    {
        event EventHandler SessionTimeout;
        event EventHandler<int> SessionTimeoutWarning;
        event EventHandler SessionIdleTimeout;
        event EventHandler<string> SessionActivityDetected;
        event EventHandler<ActivityAlert> SessionActivityAlert;

        iSessionActivity IdleActivity { get; set; }

        /// <summary>
        /// The implementation uses this flag to decide whether a found activity without focus is
        /// given focus.
        /// </summary>
        T GetActivity<T>(bool showViewOnLoad = true) where T : iSessionActivity;
        void ResetActivities();
        void ResetSessionTimer();
        int CurrentSessionCounter { get; }
        void Start();
        void Stop();
        void ActivityAlert(string subject, string body = "");
        void ActivityDetected(object sender, string message);
        void AddActivity(iSessionActivity activity);
        void Complete(iSessionActivity sessionActivity, Type nextFocus = null);
    }


}
