namespace SessionService
{
    /// <summary>
    /// The attract step that SessionService.IdleActivity holds and falls back to.
    /// </summary>
    public interface iIdleActivity : iSessionActivity
    {
    }
}
