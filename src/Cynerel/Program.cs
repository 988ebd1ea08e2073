/*
 * Runs a console loop over a feed subscription store: FeedUtility owns the subscriptions and their
 * configuration file, and DataSetManager mirrors them into a FeedDataSet that the list command
 * prints. Main wires FeedUtility's events to both the data set and the console, then reads one
 * command per line until end of input or quit, passing each split line to RunCommand. Commands
 * that change settings save the configuration file afterwards, while sync blocks on an event until
 * the synchronization-complete handler signals it. Any exception from a command is printed and the
 * loop goes on.
 */
using System;
using System.Configuration;
using System.IO;
using System.Threading;
using Qualalia.FeedManager;
using Qualalia.FeedManager.Configuration;
using Utilities;

namespace Cynerel
{
    /// <summary>
    /// Starts Cynerel: joins FeedUtility to the data set, then runs the commands typed on standard input.
    /// </summary>
    static class Program
    {
        private static FeedUtility feedUtility;
        private static FeedDataSet feedDataSet;
        private static DataSetManager dataSetManager;
        /// <summary>
        /// Starts unsignaled; only the synchronization-complete handler sets it, and only the sync
        /// command waits on it.
        /// </summary>
        private static AutoResetEvent synchronizationComplete = new AutoResetEvent(false);

        [STAThread]
        static void Main(string[] args)
        {
            // An optional first argument is handed to the FeedUtility constructor; without one the
            // parameterless constructor is used.
            feedUtility = args.Length > 0 ? new FeedUtility(args[0]) : new FeedUtility();
            feedDataSet = new FeedDataSet();
            dataSetManager = new DataSetManager(feedDataSet);
            // Fills the data set from the subscriptions loaded so far, before any handler below
            // can add to it.
            dataSetManager.SetDataSource(feedUtility.Subscriptions);

            feedUtility.SubscriptionAddedEvent += delegate(object sender, SubscriptionAddedEventArgs e)
            {
                dataSetManager.AddSubscription(e.Subscription);
            };
            feedUtility.NewAlertsReveivedEvent += delegate(object sender, AlertEventArgs e)
            {
                dataSetManager.AddAlerts(e.Subscription, e.Alerts);
                Console.WriteLine("{0} alert(s) in {1}", e.Alerts.Count, e.Subscription.Title);
            };
            feedUtility.NewFeedsReceivedEvent += delegate(object sender, FeedsReceivedEventArgs e)
            {
                Console.WriteLine("{0} new item(s) in {1}", e.NewFeeds.Count, e.Subscription.Title);
            };
            feedUtility.SynchronizationProgressChangedEvent += delegate(object sender, int e)
            {
                Console.WriteLine("Synchronizing: {0}%", e);
            };
            feedUtility.SynchronizationCompleteEvent += delegate(object sender, SubscriptionSynchronizationCompleteEventArgs e)
            {
                // Refreshes the data set and saves the configuration before releasing the waiting
                // sync command, so list shows the new data once sync returns.
                dataSetManager.UpdateDataSet(e.Subscriptions);
                feedUtility.SaveConfigFile(ConfigurationSaveMode.Full);
                Console.WriteLine("Synchronized {0} subscription(s)", e.Subscriptions.Count);
                synchronizationComplete.Set();
            };

            string line;
            // Ends on end of input as well as on quit, with surrounding spaces ignored.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (words.Length > 0)
                        RunCommand(words);
                }
                catch (Exception e)
                {
                    // words is never empty here, since only RunCommand can throw; only the first
                    // line of the message is shown.
                    Console.WriteLine("{0} failed: {1}", words[0], e.Message.Split('\n')[0].Trim());
                }
            }
            feedUtility.Dispose();
        }

        private static void RunCommand(string[] words)
        {
            SubscriptionSettings subscription;

            switch (words[0])
            {
                case "add":
                    Need(words, 2);
                    // After the URL, an odd word count means tags at words[2], and four or more
                    // words mean the last two are user name and password. Example: add u t gives
                    // tags t; add u n p gives empty tags with n and p; add u t n p gives all
                    // three.
                    string tags = words.Length % 2 == 1 ? words[2] : string.Empty;
                    string userName = words.Length >= 4 ? words[words.Length - 2] : string.Empty;
                    string password = words.Length >= 4 ? words[words.Length - 1] : string.Empty;
                    feedUtility.AddSubscription(words[1], userName, password, tags);
                    break;
                case "remove":
                    Find(words, 2);
                    // Find above only checks that the subscription exists; it is then removed from
                    // FeedUtility and from the data set alike.
                    feedUtility.RemoveSubscription(words[1]);
                    dataSetManager.RemoveSubscription(words[1]);
                    break;
                case "alerts":
                    subscription = Find(words, 3);
                    SubscriptionAlertSettings alertSettings = new SubscriptionAlertSettings();
                    alertSettings.GenerateAlerts = true;
                    alertSettings.AlertForAll = words[2] == "all";
                    // With all, no keywords are added; otherwise every word from words[2] on
                    // becomes a keyword, e.g. alerts u rust mono adds rust and mono.
                    for (int i = 2; i < words.Length && !alertSettings.AlertForAll; i++)
                        alertSettings.Keywords.Add(new AlertKeyword(words[i]));
                    feedUtility.SetAlertSettings(subscription, alertSettings);
                    break;
                case "refresh":
                    subscription = Find(words, 3);
                    SubscriptionSyncSettings syncSettings = new SubscriptionSyncSettings();
                    // A non-numeric value throws FormatException, which Main prints as refresh
                    // failed.
                    syncSettings.SyncRefresh = Int32.Parse(words[2]);
                    feedUtility.SetSyncSettings(subscription, syncSettings);
                    break;
                case "sync":
                    // Reset clears any leftover signal, so WaitOne returns only after this
                    // synchronization completes; the handler has already saved the configuration,
                    // hence return instead of break.
                    synchronizationComplete.Reset();
                    feedUtility.Synchronize();
                    synchronizationComplete.WaitOne();
                    return;
                case "list":
                    List();
                    return;
                case "export":
                    feedUtility.ExportSubscriptionSection(Need(words, 2));
                    return;
                case "import":
                    feedUtility.ImportSubscriptionSection(Need(words, 2));
                    // Rebinding the data source makes the data set follow the imported
                    // subscriptions.
                    dataSetManager.SetDataSource(feedUtility.Subscriptions);
                    return;
                case "exportconfig":
                    feedUtility.ExportConfig(Need(words, 2));
                    return;
                case "importconfig":
                    feedUtility.ImportConfig(Need(words, 2));
                    dataSetManager.SetDataSource(feedUtility.Subscriptions);
                    return;
                case "rss":
                    // The stream from CreateRssFeed is read to the end and printed; disposing the
                    // reader also closes that stream.
                    using (StreamReader reader = new StreamReader(new FeedWriter(true).CreateRssFeed(Find(words, 2))))
                        Console.WriteLine(reader.ReadToEnd());
                    return;
                case "transform":
                    Console.WriteLine(feedUtility.TransformFeed(Need(words, 2)).OuterXml);
                    return;
                case "email":
                    subscription = Find(words, 2);
                    FeedUtility.EmailFeed(subscription.Title, subscription.Description, subscription.Url);
                    return;
                case "donate":
                    using (PayPalDonationForm donationForm = new PayPalDonationForm())
                        donationForm.ShowDialog();
                    return;
                default:
                    throw new ArgumentException("unknown command");
            }
            // Reached only by the commands that end with break: add, remove, alerts and refresh.
            feedUtility.SaveConfigFile(ConfigurationSaveMode.Full);
        }

        /// <summary>
        /// Prints each subscription row followed by its indented feed rows, then every alert row in
        /// the data set.
        /// </summary>
        private static void List()
        {
            foreach (FeedDataSet.subscriptionTableRow row in feedDataSet.subscriptionTable.Rows)
            {
                Console.WriteLine("{0} <{1}> {2} [{3}]", row.SubscriptionTitle, row.SubscriptionUrl, row.FeedFormat, row.Tags);
                foreach (FeedDataSet.feedTableRow feed in row.GetfeedTableRows())
                    Console.WriteLine("  {0} <{1}> {2}", feed.FeedTitle.Trim(), feed.FeedUrl, feed.FeedPublishedDate);
            }
            foreach (FeedDataSet.alertTableRow alert in feedDataSet.alertTable.Rows)
                Console.WriteLine("Alert: {0} ({1}): {2}", alert.FeedTitle, alert.SubscriptionTitle, alert.FeedDescription);
        }

        /// <summary>
        /// Returns the command's last needed argument, or throws when it is missing.
        /// </summary>
        private static string Need(string[] words, int count)
        {
            // Example: Need(words, 2) for export out.xml returns out.xml; for export alone it
            // throws.
            if (words.Length < count)
                throw new ArgumentException("missing argument");
            return words[count - 1];
        }

        /// <summary>
        /// Returns the stored subscription named by the command's first argument.
        /// </summary>
        private static SubscriptionSettings Find(string[] words, int count)
        {
            Need(words, count);
            // Looks up words[1] in FeedUtility.Subscriptions; a null result becomes an
            // ArgumentException that Main prints.
            SubscriptionSettings subscription = feedUtility.Subscriptions[words[1]];
            if (subscription == null)
                throw new ArgumentException("unknown subscription " + words[1]);
            return subscription;
        }
    }
}
