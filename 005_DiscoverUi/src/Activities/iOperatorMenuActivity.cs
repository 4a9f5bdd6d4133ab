using SessionService;

namespace Discover.Ui.Activities
{
    /// <summary>
    /// The operator menu step; focusing it takes the focus from the customer's activity.
    /// </summary>
    public interface iOperatorMenuActivity : iSessionActivity
    {
    }
}
