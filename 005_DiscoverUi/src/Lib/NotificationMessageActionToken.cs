namespace Discover.Ui.Lib
{
    /// <summary>
    /// Notification tokens of the dialog messages; senders pass the name (ToString()).
    /// </summary>
    public enum NotificationMessageActionToken
    {
        Close,
        RedeemPromoCodeFailure,
        RedeemPromoCodeProcessing,
        RedeemPromoCodeSuccess,
        StoredValueManage,
        ViewPlanogram
    }
}
