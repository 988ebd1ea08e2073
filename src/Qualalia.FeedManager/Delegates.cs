using System;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// Represents the delegate for notification of the progress of the
    /// synchronization of a subscription.
    /// </summary>
    /// <param name="sender">Object invoking event.</param>
    /// <param name="e">Percentage complete.</param>
    public delegate void SynchronizationProgressEventHandler(object sender, int e);

    /// <summary>
    /// Represents the delegate for notification of the synchronization
    /// of a subscription.
    /// </summary>
    /// <param name="sender">Object invoking event.</param>
    /// <param name="e"><see cref="SubscriptionSynchronizationCompleteEventArgs"/></param>
    public delegate void SynchronizationCompleteEventHandler(object sender, SubscriptionSynchronizationCompleteEventArgs e);

    /// <summary>
    /// Represents the delegate for the event fired when a list of alerts are available.
    /// </summary>
    /// <param name="sender">Object invoking event.</param>
    /// <param name="e"><see cref="AlertEventArgs"/></param>
    public delegate void AlertsReceivedEventHandler(object sender, AlertEventArgs e);

    /// <summary>
    /// Represents the delegate for the event fired when a subscription is added.
    /// </summary>
    /// <param name="sender">Object invoking event.</param>
    /// <param name="e"><see cref="SubscriptionAddedEventArgs"/></param>
    public delegate void SubscriptionAddedEvenHandler(object sender, SubscriptionAddedEventArgs e);

    /// <summary>
    /// Represents the delegate for the event fired when feeds are received.
    /// </summary>
    /// <param name="sender">Object invoking event.</param>
    /// <param name="e"><see cref="FeedsReceivedEventArgs"/></param>
    public delegate void FeedsReceivedEventHandler(object sender, FeedsReceivedEventArgs e);

}
