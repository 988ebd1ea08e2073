/*
 * Tests FeedUtility end to end against a local FeedServer. It covers RSS and Atom subscriptions,
 * credentials, synchronizing on demand and by timer, removing, export and import, XSL transforms
 * and writing a subscription back out as RSS. Each test builds a fresh utility whose events are
 * recorded into lists, so the asserts can read what was raised and in which order. Persistence is
 * checked by saving and then reading through a new FeedUtility. The config collection serializes
 * these tests with DeliciousTests, since both rewrite the same executable configuration file.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Xml;
using Qualalia.FeedManager;
using Qualalia.FeedManager.Configuration;
using Utilities;
using Xunit;

namespace Cynerel.Tests
{
    [Collection("config")]
    public class FeedManagerTests : IDisposable
    {
        /// <summary>
        /// Serve returns the URL of a feed, and serving the same name again changes what later
        /// fetches get.
        /// </summary>
        private readonly FeedServer server = new FeedServer();
        private readonly FeedUtility feedUtility;
        private readonly List<string> added = new List<string>();
        private readonly List<FeedsReceivedEventArgs> received = new List<FeedsReceivedEventArgs>();
        private readonly List<AlertEventArgs> alerts = new List<AlertEventArgs>();
        /// <summary>
        /// Set by the completion handler, so a test can wait for a synchronization that runs in the
        /// background.
        /// </summary>
        private readonly ManualResetEvent synchronized = new ManualResetEvent(false);
        private SubscriptionSynchronizationCompleteEventArgs completed;

        public FeedManagerTests()
        {
            // The configuration is reset before the utility is built, because a FeedUtility reads
            // the stored subscriptions when it is created.
            FeedServer.ResetConfig();
            feedUtility = new FeedUtility();
            feedUtility.SubscriptionAddedEvent += (sender, e) => added.Add(e.Subscription.Url);
            feedUtility.NewFeedsReceivedEvent += (sender, e) => received.Add(e);
            feedUtility.NewAlertsReveivedEvent += (sender, e) => alerts.Add(e);
            // The empty handler keeps every event subscribed; the test without the section covers
            // the case with no handlers.
            feedUtility.SynchronizationProgressChangedEvent += (sender, e) => { };
            feedUtility.SynchronizationCompleteEvent += (sender, e) => { completed = e; synchronized.Set(); };
        }

        public void Dispose()
        {
            feedUtility.Dispose();
            server.Dispose();
        }

        private static string[] Titles(FeedSettingsCollection feeds)
        {
            return feeds.Cast<FeedSettings>().Select(f => f.Title).ToArray();
        }

        private static string[] Urls(SubscriptionSettingsCollection subscriptions)
        {
            return subscriptions.Cast<SubscriptionSettings>().Select(s => s.Url).ToArray();
        }

        /// <summary>
        /// Reads the stored configuration as raw text, so a test can look for the exact password
        /// attribute.
        /// </summary>
        private static string StoredConfig()
        {
            return File.ReadAllText(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath);
        }

        [Fact]
        public void AddingRssAndAtomSubscriptionsStoresThem()
        {
            string rssUrl = server.Serve("news.rss", FeedServer.Rss("News", "One", "Two"));
            string atomUrl = server.Serve("blog.atom", FeedServer.Atom("Blog", "Entry"));

            feedUtility.AddSubscription(rssUrl, "news,daily");
            feedUtility.AddSubscription(atomUrl, "");
            // Saving first lets the new FeedUtility instances below show that title, type, tags,
            // items and the default sync refresh were written out.
            feedUtility.SaveConfigFile(ConfigurationSaveMode.Modified);

            SubscriptionSettings rss = new FeedUtility().Subscriptions[rssUrl];
            Assert.Equal("News", rss.Title);
            Assert.Equal(SubscriptionSettings.FeedFormat.RSS, rss.FeedType);
            Assert.Equal("news,daily", rss.Tags);
            Assert.Equal(new[] { "One", "Two" }, Titles(rss.Feeds));
            Assert.Equal("http://127.0.0.1/Two", rss.Feeds[1].Url);
            Assert.Equal("jane@mail.example", rss.Feeds[1].Author);
            Assert.Equal(1440, rss.SyncSettings.SyncRefresh);
            SubscriptionSettings atom = new FeedUtility().Subscriptions[atomUrl];
            Assert.Equal(SubscriptionSettings.FeedFormat.Atom, atom.FeedType);
            // For Atom, the description and the item summaries come from the tagline and summary
            // elements that FeedServer.Atom emits.
            Assert.Equal("Blog tagline", atom.Description);
            Assert.Equal("Entry summary", atom.Feeds[0].Description);
            Assert.Equal("Joe", atom.Feeds[0].Author);
            // SubscriptionAddedEvent fires once per add, in call order.
            Assert.Equal(new[] { rssUrl, atomUrl }, added);
        }

        [Fact]
        public void CredentialsAreSentAndThePasswordStoredEncrypted()
        {
            server.UserName = "reader";
            server.Password = "s3cret";
            string url = server.Serve("private.rss", FeedServer.Rss("Private", "Secret item"));

            // The server now demands credentials, so adding without them fails with WebException.
            Assert.Throws<WebException>(() => feedUtility.AddSubscription(url, ""));
            feedUtility.AddSubscription(url, "reader", "s3cret", "");
            feedUtility.SaveConfigFile(ConfigurationSaveMode.Modified);

            Assert.Equal(new[] { "Secret item" }, Titles(feedUtility.Subscriptions[url].Feeds));
            // The password attribute holds StringCrypto.EncryptString's output and the plain
            // password appears nowhere in the file, yet a reloaded subscription gives it back
            // decrypted.
            Assert.Contains("password=\"" + StringCrypto.EncryptString("s3cret") + "\"", StoredConfig());
            Assert.DoesNotContain("s3cret", StoredConfig());
            Assert.Equal("s3cret", new FeedUtility().Subscriptions[url].Authentication.Password);
        }

        [Fact]
        public void SynchronizingFindsNewItemsAndRaisesAlerts()
        {
            string newsUrl = server.Serve("news.rss", FeedServer.Rss("News", "Old story"));
            string blogUrl = server.Serve("blog.atom", FeedServer.Atom("Blog", "Old entry"));
            string goneUrl = server.Serve("gone.rss", FeedServer.Rss("Gone", "Last story"));
            feedUtility.AddSubscription(newsUrl, "");
            feedUtility.AddSubscription(blogUrl, "");
            feedUtility.AddSubscription(goneUrl, "");
            // Keyword alerts on news should fire only for new items that match Mono, while blog
            // alerts on every new item.
            SubscriptionAlertSettings keywordAlerts = new SubscriptionAlertSettings();
            keywordAlerts.GenerateAlerts = true;
            keywordAlerts.Keywords.Add(new AlertKeyword("Mono"));
            feedUtility.SetAlertSettings(feedUtility.Subscriptions[newsUrl], keywordAlerts);
            SubscriptionAlertSettings allAlerts = new SubscriptionAlertSettings();
            allAlerts.GenerateAlerts = true;
            allAlerts.AlertForAll = true;
            feedUtility.SetAlertSettings(feedUtility.Subscriptions[blogUrl], allAlerts);

            // Each feed changes after it was added: news gains two items, blog gains one, and gone
            // disappears from the server, so its fetch fails.
            server.Serve("news.rss", FeedServer.Rss("News", "Old story", "Mono release", "Weather"));
            server.Serve("blog.atom", FeedServer.Atom("Blog", "Old entry", "New entry"));
            server.Feeds.Remove("gone.rss");
            feedUtility.Synchronize();

            // Synchronize returns before the work is done; the completion handler sets
            // synchronized, and 30 s is the limit for it.
            Assert.True(synchronized.WaitOne(30000));
            Assert.Equal(new[] { "Mono release", "Weather" }, Titles(received.Single(e => e.Subscription.Url == newsUrl).NewFeeds));
            Assert.Equal(new[] { "New entry" }, Titles(received.Single(e => e.Subscription.Url == blogUrl).NewFeeds));
            Assert.Equal(new[] { "Mono release" }, Titles(alerts.Single(e => e.Subscription.Url == newsUrl).Alerts));
            Assert.Equal(new[] { "New entry" }, Titles(alerts.Single(e => e.Subscription.Url == blogUrl).Alerts));
            // Only items new since the add are reported, and only the two subscriptions with
            // alerts enabled raise alerts: news for its keyword match, blog for its one new entry.
            Assert.Equal(2, alerts.Count);
            // The subscription whose feed vanished is left out of the completed set but stays
            // subscribed, and news now holds its one old item and two new ones.
            Assert.Equal(new[] { newsUrl, blogUrl }, Urls(completed.Subscriptions));
            Assert.Equal(new[] { newsUrl, blogUrl, goneUrl }.OrderBy(u => u), Urls(feedUtility.Subscriptions).OrderBy(u => u));
            Assert.Equal(3, feedUtility.Subscriptions[newsUrl].Feeds.Count);
        }

        [Fact]
        public void TimerSynchronizesOnlyTheSubscriptionsThatAreDue()
        {
            string dueUrl = server.Serve("due.rss", FeedServer.Rss("Due", "First"));
            string laterUrl = server.Serve("later.rss", FeedServer.Rss("Later", "First"));
            feedUtility.AddSubscription(dueUrl, "");
            feedUtility.AddSubscription(laterUrl, "");
            SubscriptionSyncSettings everyTime = new SubscriptionSyncSettings();
            // A refresh of 0 makes this subscription due on every run of FeedUtility's own timer,
            // while the other keeps the default and is skipped; 90 s leaves time for a run to
            // come.
            everyTime.SyncRefresh = 0;
            feedUtility.SetSyncSettings(feedUtility.Subscriptions[dueUrl], everyTime);
            server.Serve("due.rss", FeedServer.Rss("Due", "First", "Second"));

            Assert.True(synchronized.WaitOne(TimeSpan.FromSeconds(90)));
            Assert.Equal(new[] { dueUrl }, Urls(completed.Subscriptions));
            // Only the item served after subscribing counts as new.
            Assert.Equal(new[] { "Second" }, Titles(received.Single().NewFeeds));
        }

        [Fact]
        public void AddingWorksWithoutHandlersOnAConfigWithoutTheSection()
        {
            string url = server.Serve("news.rss", FeedServer.Rss("News", "One"));
            // Replaces the stored configuration with an empty one, so the subscription section is
            // missing when the utility is built.
            File.WriteAllText(ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).FilePath, "<configuration />");
            // No handlers are attached to this instance, so adding must work with every event
            // unsubscribed.
            FeedUtility unjoined = new FeedUtility();

            unjoined.AddSubscription(url, "");
            unjoined.SaveConfigFile(ConfigurationSaveMode.Modified);
            unjoined.Dispose();

            Assert.Equal(new[] { "One" }, Titles(new FeedUtility().Subscriptions[url].Feeds));
        }

        [Fact]
        public void IndexSettersReplaceTheElement()
        {
            // Mono's indexed BaseAdd refuses index 0 ("above the inherited elements"), so index 1 here
            SubscriptionSettingsCollection subscriptions = new SubscriptionSettingsCollection { new SubscriptionSettings { Url = "http://127.0.0.1/a" }, new SubscriptionSettings { Url = "http://127.0.0.1/b" } };
            // Each setter must replace the element at that index rather than add one, so every
            // collection stays at two elements.
            subscriptions[1] = new SubscriptionSettings { Url = "http://127.0.0.1/c" };
            FeedSettingsCollection feeds = new FeedSettingsCollection { new FeedSettings("http://127.0.0.1/a", "A", ""), new FeedSettings("http://127.0.0.1/b", "B", "") };
            feeds[1] = new FeedSettings("http://127.0.0.1/c", "C", "");
            AlertKeywordCollection keywords = new AlertKeywordCollection { new AlertKeyword("a"), new AlertKeyword("b") };
            keywords[1] = new AlertKeyword("c");

            Assert.Equal(new[] { "http://127.0.0.1/a", "http://127.0.0.1/c" }, Urls(subscriptions));
            Assert.Equal(new[] { "A", "C" }, Titles(feeds));
            Assert.Equal(new[] { "a", "c" }, keywords.Cast<AlertKeyword>().Select(k => k.Keyword));
        }

        [Fact]
        public void RemovedSubscriptionIsNoLongerStored()
        {
            string newsUrl = server.Serve("news.rss", FeedServer.Rss("News", "One"));
            string blogUrl = server.Serve("blog.atom", FeedServer.Atom("Blog", "Entry"));
            feedUtility.AddSubscription(newsUrl, "");
            feedUtility.AddSubscription(blogUrl, "");

            // The removal is only stored by SaveConfigFile; the new instance then sees news gone
            // and blog kept.
            feedUtility.RemoveSubscription(newsUrl);
            feedUtility.SaveConfigFile(ConfigurationSaveMode.Modified);

            Assert.Equal(new[] { blogUrl }, Urls(new FeedUtility().Subscriptions));
        }

        [Fact]
        public void ExportedSubscriptionsImportBack()
        {
            string newsUrl = server.Serve("news.rss", FeedServer.Rss("News", "One"));
            string blogUrl = server.Serve("blog.atom", FeedServer.Atom("Blog", "Entry"));
            string otherUrl = server.Serve("other.rss", FeedServer.Rss("Other", "Thing"));
            string file = Path.GetTempFileName();
            feedUtility.AddSubscription(newsUrl, "");
            feedUtility.AddSubscription(blogUrl, "");

            // Export writes the section holding news and blog to the temporary file; the remove
            // and add that follow change the live list, so the import has something to undo.
            feedUtility.ExportSubscriptionSection(file);
            feedUtility.RemoveSubscription(newsUrl);
            feedUtility.AddSubscription(otherUrl, "");
            feedUtility.ImportSubscriptionSection(file);

            // Import replaces the subscriptions with the exported ones, dropping other and
            // bringing news back with its items, and stores them too, since a new FeedUtility sees
            // the same list.
            Assert.Equal(new[] { newsUrl, blogUrl }, Urls(feedUtility.Subscriptions));
            Assert.Equal(new[] { newsUrl, blogUrl }, Urls(new FeedUtility().Subscriptions));
            Assert.Equal(new[] { "One" }, Titles(new FeedUtility().Subscriptions[newsUrl].Feeds));
            Assert.Throws<FileNotFoundException>(() => feedUtility.ImportSubscriptionSection(file + ".missing"));
        }

        [Fact]
        public void TransformFeedAppliesTheStyleSheet()
        {
            string xsl = Path.GetTempFileName();
            // The style sheet turns every item into a t element that holds its title, so the
            // result lists the served titles in order.
            File.WriteAllText(xsl, "<xsl:stylesheet version=\"1.0\" xmlns:xsl=\"http://www.w3.org/1999/XSL/Transform\"><xsl:template match=\"/\"><titles><xsl:for-each select=\"//item\"><t><xsl:value-of select=\"title\"/></t></xsl:for-each></titles></xsl:template></xsl:stylesheet>");
            string url = server.Serve("news.rss", FeedServer.Rss("News", "One", "Two"));

            // FeedUtility takes the style sheet path here, and TransformFeed fetches the URL and
            // applies the sheet to it.
            XmlDocument result = new FeedUtility(xsl).TransformFeed(url);

            Assert.Equal("<titles><t>One</t><t>Two</t></titles>", result.OuterXml);
        }

        [Fact]
        public void FeedWriterWritesTheSubscriptionAsRss()
        {
            string url = server.Serve("news.rss", FeedServer.Rss("News", "One", "Two"));
            feedUtility.AddSubscription(url, "");
            SubscriptionSettings subscription = feedUtility.Subscriptions[url];

            XmlDocument plain = new XmlDocument();
            // FeedWriter(true) removes markup from the channel and item descriptions, while the
            // default keeps it as escaped text, as the About <b>News</b> against About News
            // asserts show.
            using (Stream stream = new FeedWriter(true).CreateRssFeed(subscription))
                plain.Load(stream);
            XmlDocument html = new XmlDocument();
            using (Stream stream = new FeedWriter().CreateRssFeed(subscription))
                html.Load(stream);

            Assert.Equal("News", plain.SelectSingleNode("/rss/channel/title").InnerText);
            // The channel link is the subscription URL, and the channel description is the
            // subscription's own.
            Assert.Equal(url, plain.SelectSingleNode("/rss/channel/link").InnerText);
            Assert.Equal("About News", plain.SelectSingleNode("/rss/channel/description").InnerText);
            Assert.Equal(new[] { "One body", "Two body" }, plain.SelectNodes("//item/description").Cast<XmlNode>().Select(n => n.InnerText));
            Assert.Equal("http://127.0.0.1/Two", plain.SelectNodes("//item/link")[1].InnerText);
            Assert.Equal("jane@mail.example", plain.SelectSingleNode("//item/author").InnerText);
            Assert.Equal("About <b>News</b>", html.SelectSingleNode("/rss/channel/description").InnerText);
            Assert.Equal("<p>One body</p>", html.SelectSingleNode("//item/description").InnerText);

            // Cuts the entry's link element out of the served Atom text, so this item has no link;
            // the cut only matches if FeedServer.Atom writes that element exactly so.
            string linklessUrl = server.Serve("linkless.atom", FeedServer.Atom("Blog", "Entry").Replace("<link href=\"http://127.0.0.1/Entry\"/>", ""));
            feedUtility.AddSubscription(linklessUrl, "");
            XmlDocument linkless = new XmlDocument();
            using (Stream stream = new FeedWriter(true).CreateRssFeed(feedUtility.Subscriptions[linklessUrl]))
                linkless.Load(stream);
            // An item without a link is still written out with its description.
            Assert.Equal("Entry summary", linkless.SelectSingleNode("//item/description").InnerText);
        }
    }
}
