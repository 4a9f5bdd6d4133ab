/*
 * Subject and body carried by the session service's SessionActivityAlert event.
 */
namespace SessionService
{
    public class ActivityAlert
    {
        public string Subject { get; set; }
        public string Body { get; set; }
    }
}
