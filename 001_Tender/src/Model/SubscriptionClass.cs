namespace Tender.Model
{
    /// <summary>
    /// Subscription packages, by their package type id.
    /// </summary>
    public static class SubscriptionClass
    {
        /// <summary>
        /// The two South Africa packages (monthly and annual).
        /// </summary>
        public enum SubscriptionTypes
        {
            Professional = 1,
            SubscriptionA = 2
        }
    }
}
