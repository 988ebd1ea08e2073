/*
 * Reports a finished synchronization to its handlers by pairing the synchronized subscription
 * collection with a timestamp. Both values are fixed in the constructor and exposed through
 * read-only properties.
 */
using System;
using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// EventArgs holding a <see cref="SubscriptionSettings"/> collection and the time the call completed.
    /// </summary>
    public class SubscriptionSynchronizationCompleteEventArgs : EventArgs
    {
        private DateTime timeCompleted;
        private SubscriptionSettingsCollection subscriptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionSynchronizationCompleteEventArgs"/> class.
        /// </summary>
        /// <param name="syncedSubscriptions"><see cref="SubscriptionSettingsCollection"/> of synchronized subscriptions.</param>
        public SubscriptionSynchronizationCompleteEventArgs(SubscriptionSettingsCollection syncedSubscriptions)
        {
            // The local time is taken when this object is built. It matches the real completion
            // time only if the object is created right after synchronization ends.
            timeCompleted = DateTime.Now;
            // Stored as passed, with no null check.
            subscriptions = syncedSubscriptions;
        }

        /// <summary>
        /// Gets the completion time of the synchronization call.
        /// </summary>
        public DateTime TimeCompleted
        {
            get { return timeCompleted; }
        }

        /// <summary>
        /// Gets a <see cref="SubscriptionSettingsCollection"/> of subscription.
        /// </summary>
        public SubscriptionSettingsCollection Subscriptions
        {
            get { return subscriptions; }
        }
    }
}
