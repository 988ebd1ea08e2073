/*
 * Checks how DataSetManager copies subscription settings into the rows of a FeedDataSet. Adding
 * the same subscription and alerts again keeps one row each, and titles and descriptions are
 * cleaned on the way in. Removing a subscription takes its item, sync and authentication rows with
 * it, and synchronized settings replace the stored items. xUnit builds a new instance per test, so
 * each test starts from an empty data set and a manager bound to it.
 */
using System;
using System.Linq;
using Qualalia.FeedManager.Configuration;
using Xunit;

namespace Cynerel.Tests
{
    public class DataSetManagerTests
    {
        private readonly FeedDataSet feedDataSet = new FeedDataSet();
        private readonly DataSetManager manager;

        public DataSetManagerTests()
        {
            manager = new DataSetManager(feedDataSet);
        }

        /// <summary>
        /// The subscription title ends in a line break so the asserts can show it stored trimmed,
        /// as News.
        /// </summary>
        private static SubscriptionSettings Subscription(params FeedSettings[] feeds)
        {
            SubscriptionSettings subscription = new SubscriptionSettings("http://127.0.0.1/news.rss", "News\r\n", "About news");
            foreach (FeedSettings feed in feeds)
                subscription.Feeds.Add(feed);
            return subscription;
        }

        /// <summary>
        /// Each item title ends in a tab and each description wraps the name in HTML markup, so the
        /// asserts can show what the manager makes of both.
        /// </summary>
        private static FeedSettings Feed(string name, string publishedDate)
        {
            return new FeedSettings("http://127.0.0.1/" + name, name + "\t", "<p>" + name + " <b>body</b></p>", publishedDate, "jane");
        }

        [Fact]
        public void DuplicateSubscriptionsItemsAndAlertsAreSkipped()
        {
            SubscriptionSettings subscription = Subscription(Feed("One", "12/07/2026 09:00:00"), Feed("Two", "12/07/2026 10:00:00"));

            manager.AddSubscription(subscription);
            // The second add of the subscription and of its alerts must create no duplicate rows.
            manager.AddSubscription(subscription);
            manager.AddAlerts(subscription, subscription.Feeds);
            manager.AddAlerts(subscription, subscription.Feeds);

            Assert.Equal("News", feedDataSet.subscriptionTable.Cast<FeedDataSet.subscriptionTableRow>().Single().SubscriptionTitle);
            // In the feed table the trailing tab of each item title comes back as a line break,
            // while the alert table holds the trimmed title and the description with its tags
            // removed.
            Assert.Equal(new[] { "One" + Environment.NewLine, "Two" + Environment.NewLine }, feedDataSet.feedTable.Cast<FeedDataSet.feedTableRow>().Select(f => f.FeedTitle));
            Assert.Equal(new[] { "One", "Two" }, feedDataSet.alertTable.Cast<FeedDataSet.alertTableRow>().Select(a => a.FeedTitle));
            Assert.Equal("One body", feedDataSet.alertTable[0].FeedDescription);
            Assert.True(manager.IsExistingSubscription(subscription.Url));

            manager.RemoveSubscription(subscription.Url);

            Assert.False(manager.IsExistingSubscription(subscription.Url));
            Assert.Empty(feedDataSet.feedTable);
            Assert.Empty(feedDataSet.syncSettingsTable);
            Assert.Empty(feedDataSet.authenticationTable);
        }

        [Fact]
        public void UpdateDataSetReplacesItemsAndLastSyncDate()
        {
            manager.AddSubscription(Subscription(Feed("Old", "12/07/2026 09:00:00")));
            SubscriptionSettings synchronized = Subscription(Feed("New", "12/08/2026 09:00:00"));
            // This last sync time must replace the one stored by the first add.
            synchronized.SyncSettings.LastSync = new DateTime(2026, 12, 8, 10, 0, 0);
            SubscriptionSettingsCollection subscriptions = new SubscriptionSettingsCollection();
            subscriptions.Add(synchronized);

            manager.UpdateDataSet(subscriptions);

            Assert.Equal("http://127.0.0.1/New", feedDataSet.feedTable.Cast<FeedDataSet.feedTableRow>().Single().FeedUrl);
            Assert.Equal(new DateTime(2026, 12, 8, 10, 0, 0), feedDataSet.syncSettingsTable.Cast<FeedDataSet.syncSettingsTableRow>().Single().LastSyncDate);
        }

        [Fact]
        public void PublishedDatesFallBackWhenUnreadable()
        {
            DateTime before = DateTime.Now;
            manager.AddSubscription(Subscription(Feed("Zoned", "Tue, 10 Jun 2003 04:00:00 EST"), Feed("Unreadable", "some day")));

            // The EST suffix is dropped rather than converted: the expected value keeps the
            // string's clock time of 04:00.
            Assert.Equal(new DateTime(2003, 6, 10, 4, 0, 0), feedDataSet.feedTable[0].FeedPublishedDate);
            // Text that cannot be read as a date is replaced by the current time, hence the range
            // from before to now.
            Assert.InRange(feedDataSet.feedTable[1].FeedPublishedDate, before, DateTime.Now);
        }
    }
}
