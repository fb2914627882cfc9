namespace Tender.Model.PushNotifications
{
    /// <summary>
    /// Kind of a push notification's payload.
    /// </summary>
    public enum PushNotificationType
    {
    }
}
