/*
 * Carries the alerts for one subscription to handlers of an alert event. The constructor stores
 * the subscription and the matching feed collection exactly as given, and the two read-only
 * properties return those same values. Neither argument is checked, so either property can return
 * null.
 */
using System;
using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// Holds a collection of alerts that match some user criteria.
    /// </summary>
    public class AlertEventArgs : EventArgs
    {
        private SubscriptionSettings subscription;
        /// <summary>
        /// Holds the constructor's newFeeds argument, which the Alerts property exposes.
        /// </summary>
        private FeedSettingsCollection alerts;

        /// <summary>
        /// Creates a new instance of <see cref="AlertEventArgs"/>.
        /// </summary>
        /// <param name="subscription"><see cref="SubscriptionSettings"/> the feeds are contained in.</param>
        /// <param name="newFeeds">Alerts that match some user criteria.</param>
        public AlertEventArgs(
            SubscriptionSettings subscription,
            FeedSettingsCollection newFeeds)
        {
            alerts = newFeeds;
            this.subscription = subscription;
        }

        /// <summary>
        /// Gets the feeds that match user settings.
        /// </summary>
        public FeedSettingsCollection Alerts
        {
            get { return alerts; }
        }

        /// <summary>
        /// Gets the subscription the alerts are contained in.
        /// </summary>
        public SubscriptionSettings Subscription
        {
            get
            {
                return subscription;
            }
        }
    }
}
