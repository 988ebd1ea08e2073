/*
 * Event data pairing a subscription with a collection of new feeds for it; both references are
 * stored as passed in and exposed through read-only properties, with no copying or null checks.
 */
using System;
using Qualalia.FeedManager.Configuration;


namespace Qualalia.FeedManager
{
  public class FeedsReceivedEventArgs : System.EventArgs
  {
    private FeedSettingsCollection newFeeds;
    private SubscriptionSettings subscription;

    public FeedsReceivedEventArgs(SubscriptionSettings subscription, FeedSettingsCollection newFeeds)
    {
      this.newFeeds = newFeeds;
      this.subscription = subscription;
    }

    public FeedSettingsCollection NewFeeds
    {
      get { return newFeeds; }
    }

    public SubscriptionSettings Subscription
    {
      get { return subscription; }
    }
  }
}
