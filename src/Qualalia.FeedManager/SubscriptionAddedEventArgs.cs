/*
 * Passes the subscription that was just added to handlers of a subscription-added event. The value
 * is stored unchecked and returned unchanged by a read-only property.
 */
using System;
using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// Holds data related to adding a <see cref="SubscriptionSettings"/> object.
    /// </summary>
    public class SubscriptionAddedEventArgs : EventArgs
    {
        private SubscriptionSettings subscription;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionAddedEventArgs"/> class.
        /// </summary>
        /// <param name="addedSubscription">Subscription to add to configuration.</param>
        public SubscriptionAddedEventArgs(SubscriptionSettings addedSubscription)
        {
            // No null check is made, so Subscription returns whatever was passed, null included.
            subscription = addedSubscription;
        }

        /// <summary>
        /// Gets subscription added to configuration.
        /// </summary>
        public SubscriptionSettings Subscription
        {
            get { return subscription; }
        }
    }
}
