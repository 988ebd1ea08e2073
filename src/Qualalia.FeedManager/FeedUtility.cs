/*
 * Fetches RSS and Atom feeds over the web, keeps the resulting subscriptions in a section of the
 * application's exe configuration, and refreshes them in the background. Synchronize hands a batch
 * to a BackgroundWorker whose DoWork refetches each subscription through GetSubscription, compares
 * fetched item urls with the stored ones and raises the new-feeds and alert events;
 * RunWorkerCompleted then writes the refreshed subscriptions into the section, raises the
 * completion event and starts the next batch from subscriptionQueue. A one-minute timer picks
 * subscriptions whose refresh interval has passed. Changes stay in the in-memory Configuration
 * object until SaveConfigFile or an import or export saves it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Timers;
using System.Xml;
using Atom.Core;
using Qualalia.FeedManager.Configuration;
using Rss;
using Timer=System.Timers.Timer;

namespace Qualalia.FeedManager
{
  public class FeedUtility : IDisposable
  {
    /// <summary>
    /// Set true by the worker at the start of a batch and by AddSubscription while it runs; cleared
    /// when a batch completes without cancellation or when AddSubscription finishes.
    /// ImportSubscriptionSection reads it to decide whether to request cancellation.
    /// </summary>
    public bool IsSynchronizing;

    /// <summary>
    /// Holds subscriptions asked to sync while the worker was busy; RunWorkerCompleted drains it
    /// into one de-duplicated batch.
    /// </summary>
    public Queue<SubscriptionSettings> subscriptionQueue;

    /// <summary>
    /// Name of the configuration section that every read and write of subscriptions uses.
    /// </summary>
    private string subscriptionSectionName = "SubscriptionsSection";

    public event FeedsReceivedEventHandler NewFeedsReceivedEvent;

    public event AlertsReceivedEventHandler NewAlertsReveivedEvent;

    public event SynchronizationProgressEventHandler SynchronizationProgressChangedEvent;

    public event SynchronizationCompleteEventHandler SynchronizationCompleteEvent;

    public event SubscriptionAddedEvenHandler SubscriptionAddedEvent;

    private BackgroundWorker synchronizationWorker;

    /// <summary>
    /// The opened exe configuration; ExportSubscriptionSection and ImportConfig replace it, so
    /// section objects obtained before then belong to the previous instance.
    /// </summary>
    private System.Configuration.Configuration config;

    /// <summary>
    /// Chooses which list the worker fills and the completion handler writes:
    /// newSubscriptionsSection when true, synchedSubscriptions when false.
    /// </summary>
    private bool isCompleteSync;

    private SubscriptionsSection newSubscriptionsSection;

    private SubscriptionSettingsCollection synchedSubscriptions;

    /// <summary>
    /// Set by both GetSubscription overloads just before parsing; the Atom and RSS parsers copy it
    /// into the subscription's Url.
    /// </summary>
    private string responseUrl;

    private Timer syncTimer;

    private XslTransformer xslTransform;

    /// <summary>
    /// Serializes adding, removing and importing subscriptions.
    /// </summary>
    private object lockObject = new object();

    public FeedUtility(string xsltFilePath)
    {
      xslTransform = new XslTransformer(xsltFilePath);
      // The transformer is built here; the parameterless constructor leaves it null until the
      // four-argument TransformFeed creates one.
      CommonConstructorCode();
    }

    public FeedUtility()
    {
      CommonConstructorCode();
    }

    private void CommonConstructorCode()
    {
      if (config == null)
        config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

      subscriptionQueue = new Queue<SubscriptionSettings>();
      CreateBackgroundSyncTimer();
      CreateSynchronizationWorker();
    }

    private void CreateBackgroundSyncTimer()
    {
      //60 seconds = 1 minute
      syncTimer = new Timer(60000);
      syncTimer.Elapsed += timer_Elapsed;
      // Enabling here starts the timer during construction, so the first due-check runs about 60
      // seconds after the object is created and every 60 seconds afterwards, on a thread-pool
      // thread rather than the caller's.
      syncTimer.Enabled = true;
    }

    private void timer_Elapsed(object sender, ElapsedEventArgs e)
    {
      BackgroundSyncInvoke();
    }

    public XmlDocument TransformFeed(Stream stream)
    {
      try
      {
        // Needs a transformer that already exists (see the constructors); the stream is closed
        // whether or not the transform succeeds.
        return xslTransform.Transform(stream);
      }
      catch (XmlException xmlEx)
      {
        throw xmlEx;
      }
      finally
      {
        stream.Close();
      }
    }

    public XmlDocument TransformFeed(string url)
    {
      try
      {
        // Passes empty credentials and an empty xsl path; the path only matters when no
        // transformer exists yet.
        return TransformFeed(url, string.Empty, string.Empty, string.Empty);
      }
      catch (XmlException xmlEx)
      {
        throw xmlEx;
      }
    }

    public XmlDocument TransformFeed(string url, string username, string password, string xslFilePath)
    {
      try
      {
        // Created only once; later calls reuse it and ignore their xslFilePath argument.
        if (xslTransform == null)
          xslTransform = new XslTransformer(xslFilePath);

        return xslTransform.Transform(url, username, password);
      }
      catch (XmlException xmlEx)
      {
        throw xmlEx;
      }
    }

    private void BackgroundSyncInvoke()
    {
      if (Subscriptions != null)
      {
        SubscriptionSettingsCollection subscriptionsToSync = new SubscriptionSettingsCollection();

        foreach (SubscriptionSettings subscription in Subscriptions)
        {
          DateTime syncTime = subscription.SyncSettings.LastSync;
          if (subscription.SyncSettings.AutoSync)
          {
            // A subscription is due when LastSync plus SyncRefresh minutes is at or before now,
            // since CompareTo below 1 accepts both equal and earlier. Example: SyncRefresh 30 and
            // LastSync 45 minutes ago gives a time 15 minutes in the past, so it is due; with
            // LastSync 10 minutes ago it is not.
            if (syncTime.Add(new TimeSpan(0, subscription.SyncSettings.SyncRefresh, 0)).CompareTo(DateTime.Now) < 1)
            {
              subscriptionsToSync.Add(subscription);
            }
          }
        }

        // When nothing is due no sync starts; otherwise the batch runs now, or is queued if the
        // worker is busy.
        if (subscriptionsToSync.Count > 0)
        {
          Synchronize(subscriptionsToSync);
        }
      }
    }

    public static void EmailFeed(string subject, string bodyText, string url)
    {
      // Each part is percent-escaped with null turned into empty, and the escaped line feed and
      // carriage return put the url on its own line below the body text.
      string mailto = "mailto:?subject=" + Uri.EscapeDataString(subject ?? string.Empty) + "&body=" + Uri.EscapeDataString(bodyText ?? string.Empty) + "%0a%0d" + Uri.EscapeDataString(url ?? string.Empty);

      //Mono's shell execute does not hand a URL on to the desktop's handler, so xdg-open is called by name there
      if (Environment.OSVersion.Platform == PlatformID.Unix)
        Process.Start("xdg-open", "\"" + mailto + "\"");
      else
        Process.Start(mailto);
    }

    protected virtual void OnNewAlertsReceivedEvent(AlertEventArgs e)
    {
      NewAlertsReveivedEvent?.Invoke(this, e);
    }

    protected virtual void OnNewFeedsReceivedEvent(FeedsReceivedEventArgs e)
    {
      FeedSettingsCollection newFeeds = e.NewFeeds;
      FeedSettingsCollection alertFeeds = new FeedSettingsCollection();
      // Alerts are evaluated before the new-feeds event is raised, so alert handlers run first.
      AlertKeywordCollection keywords = e.Subscription.AlertSettings.Keywords;
      if (e.Subscription.AlertSettings.GenerateAlerts)
      {
        if (!e.Subscription.AlertSettings.AlertForAll)
        {
          foreach (FeedSettings feed in newFeeds)
          {
            foreach (AlertKeyword keyword in keywords)
            {
              // Matching is a case-sensitive substring test on description, title and author; the
              // first matching keyword adds the item, and the break keeps it from being added
              // twice.
              if (feed.Description.Contains(keyword.Keyword) || feed.Title.Contains(keyword.Keyword) || feed.Author.Contains(keyword.Keyword))
              {
                alertFeeds.Add(feed);
                break;
              }
            }
          }

          // No alert event is raised when nothing matched.
          if (alertFeeds.Count > 0)
          {
            var alertEventArgs = new AlertEventArgs(e.Subscription, alertFeeds);
            NewAlertsReveivedEvent?.Invoke(this, alertEventArgs);
          }
        }
        else
        {
          // With AlertForAll every new item is alerted and the keywords are not consulted.
          NewAlertsReveivedEvent?.Invoke(this, new AlertEventArgs(e.Subscription, e.NewFeeds));
        }
      }
      // Raised whether or not alerts were generated; when called from the worker this runs on the
      // worker's thread, so its handlers do too.
      NewFeedsReceivedEvent?.Invoke(this, e);
    }

    protected virtual void OnSynchronizationCompleteEvent(SubscriptionSettingsCollection subscriptions)
    {
      SynchronizationCompleteEvent?.Invoke(this, new SubscriptionSynchronizationCompleteEventArgs(subscriptions));
    }

    protected virtual void OnSynchronizationProgressChangedEvent(int percentComplete)
    {
      SynchronizationProgressChangedEvent?.Invoke(this, percentComplete);
    }

    internal virtual void OnSubscriptionAddedEvent(SubscriptionAddedEventArgs e)
    {
      SubscriptionAddedEvent?.Invoke(this, e);
    }

    #region Public Methods

    public SubscriptionSettingsCollection Subscriptions
    {
      get
      {
        object psection = config.Sections[subscriptionSectionName];

        // If the section is missing or is some other type, an empty section is registered first
        // and then read back through SubscriptionSection.
        if ((psection == null) || (psection.GetType() != typeof(SubscriptionsSection)))
        {
          InitSubscriptionSection();
          return SubscriptionSection.Subscriptions;
        }
        else
        {
          var subscriptionSec = (SubscriptionsSection)psection;
          return subscriptionSec.Subscriptions;
        }
      }
    }

    public SubscriptionsSection SubscriptionSection
    {
      get
      {
        object subSection = config.Sections[subscriptionSectionName];

        if ((subSection == null) || (subSection.GetType() != typeof(SubscriptionsSection)))
        {
          InitSubscriptionSection();
          // The recursion ends because the section just added is found on the second pass.
          return SubscriptionSection;
        }
        return (SubscriptionsSection)subSection;
      }
    }

    public void Synchronize()
    {
      var subscriptions = Subscriptions;

      if (subscriptions == null)
        return;
      // A full sync starts with a fresh, empty section.
      newSubscriptionsSection = new SubscriptionsSection();
      isCompleteSync = true;
      Synchronize(subscriptions);
    }

    private void InitSubscriptionSection()
    {
      SubscriptionsSection subscriptionsSection = new SubscriptionsSection();
      config.Sections.Add(subscriptionSectionName, subscriptionsSection);
    }

    public void Synchronize(SubscriptionSettingsCollection subscriptions)
    {
      if (!synchronizationWorker.IsBusy)
      {
        if (subscriptions == null)
          return;

        if (synchronizationWorker == null)
          CreateSynchronizationWorker();

        // Reset to false for every batch started here, so the completion handler writes
        // synchedSubscriptions.
        isCompleteSync = false;
        // A new list per batch collects the subscriptions refreshed in it.
        synchedSubscriptions = new SubscriptionSettingsCollection();
        // The collection travels as the worker argument; DoWork checks its type before using it.
        synchronizationWorker.RunWorkerAsync(subscriptions);
      }
      else
      {
        // While the worker is busy, every subscription goes to the queue and runs after the
        // current batch.
        foreach (SubscriptionSettings subscription in subscriptions)
          subscriptionQueue.Enqueue(subscription);
      }
    }

    public void Synchronize(SubscriptionSettings subscription)
    {
      try
      {
        if (subscription != null)
        {
          if (!synchronizationWorker.IsBusy)
          {
            // A one-item batch for the single subscription.
            var subscriptions = new SubscriptionSettingsCollection {subscription};
            isCompleteSync = false;

            synchedSubscriptions = new SubscriptionSettingsCollection();

            synchronizationWorker.RunWorkerAsync(subscriptions);
          }
          else
          {
            subscriptionQueue.Enqueue(subscription);
          }
        }
      }
      catch (Exception e)
      {
        throw e;
      }
    }

    private void CreateSynchronizationWorker()
    {
      synchronizationWorker = new BackgroundWorker();
      // Progress reporting must be on for ReportProgress in DoWork, and cancellation support for
      // CancelAsync in CancelSync and ImportSubscriptionSection.
      synchronizationWorker.WorkerReportsProgress = true;
      synchronizationWorker.WorkerSupportsCancellation = true;
      synchronizationWorker.DoWork += synchronizationWorker_DoWork;
      synchronizationWorker.RunWorkerCompleted += synchronizationWorker_RunWorkerCompleted;
      synchronizationWorker.ProgressChanged += synchronizationWorker_ProgressChanged;
    }

    private void synchronizationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
    {
      OnSynchronizationProgressChangedEvent(e.ProgressPercentage);
    }

    private void synchronizationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
      // After a cancellation request the batch's results are not written and IsSynchronizing stays
      // set; the queue is still drained below.
      if (!synchronizationWorker.CancellationPending)
      {
        IsSynchronizing = false;

        if (isCompleteSync)
        {
          UpdateSubscriptionSection(newSubscriptionsSection);
          OnSynchronizationCompleteEvent(newSubscriptionsSection.Subscriptions);
        }
        else
        {
          UpdateSubscriptionSection(synchedSubscriptions);
          OnSynchronizationCompleteEvent(synchedSubscriptions);
        }
      }

      // Queued requests become one batch, and IndexOf matches by Url, so a subscription queued
      // several times syncs once. Example: a queue of A, B, A gives the batch A, B.
      if (subscriptionQueue.Count > 0)
      {
        var subsQueue = new SubscriptionSettingsCollection();
        var queue = new SubscriptionSettings[subscriptionQueue.Count];
        subscriptionQueue.CopyTo(queue, 0);

        for (int i = 0; i < subscriptionQueue.Count; i++)
        {
          if (subsQueue.IndexOf(queue[i]) == -1)
            subsQueue.Add(queue[i]);
        }
        // The queue is cleared before the batch starts, so requests made while it runs collect for
        // the following batch.
        subscriptionQueue.Clear();
        Synchronize(subsQueue);
      }
    }

    private void synchronizationWorker_DoWork(object sender, DoWorkEventArgs e)
    {
      if (e.Argument is SubscriptionSettingsCollection)
      {
        // Runs on a thread-pool thread, and the events raised by SynchronizeSubscription fire on
        // it.
        IsSynchronizing = true;
        var subscriptions = (SubscriptionSettingsCollection)e.Argument;

        for (int i = 0; i < subscriptions.Count; i++)
        {
          try
          {
            SynchronizeSubscription(subscriptions[i]);
            // Reports the percent of items done after this one: with 4 subscriptions, i = 0
            // reports 25 and i = 3 reports 100.
            synchronizationWorker.ReportProgress((int)((((double)i + 1) / subscriptions.Count) * 100));
          }
          catch (Exception ex)
          {
            // A failing subscription does not stop the batch: during a full sync its stored
            // settings are kept in the new section, and progress still advances.
            if (i < subscriptions.Count)
            {
              if (isCompleteSync)
                newSubscriptionsSection.Subscriptions.Add(subscriptions[i]);
              synchronizationWorker.ReportProgress((int)((((double)i + 1) / subscriptions.Count) * 100));
            }
            else
            {
              synchronizationWorker.CancelAsync();
              throw ex;
            }
          }
        }
      }
    }

    private void SynchronizeSubscription(SubscriptionSettings subscription)
    {
      try
      {
        bool newFeedsFound = false;
        FeedSettingsCollection newFeeds = null;
        // Item urls are captured before the fetch because the parsers clear and refill this same
        // subscription's Feeds.
        var oldFeeds = new List<string>(subscription.Feeds.Count);

        foreach (FeedSettings feed in subscription.Feeds)
        {
          oldFeeds.Add(feed.Url);
        }

        subscription = GetSubscription(subscription);
        
        if (subscription != null)
        {
          foreach (FeedSettings feed in subscription.Feeds)
          {
            // An item is new when its url was not among the earlier ones. Example: stored urls a
            // and b with fetched b and c give newFeeds containing only c; items that disappeared
            // are not reported.
            if (!oldFeeds.Contains(feed.Url))
            {
              newFeedsFound = true;

              if (newFeeds == null)
                newFeeds = new FeedSettingsCollection();
              
              newFeeds.Add(feed);
            }
          }

          // Where the refreshed subscription goes depends on the kind of batch; see
          // isCompleteSync.
          if (isCompleteSync)
            newSubscriptionsSection.Subscriptions.Add(subscription);
          else
            synchedSubscriptions.Add(subscription);

          // Stamped only after a successful fetch, so the timer measures the next due time from
          // here.
          subscription.SyncSettings.LastSync = DateTime.Now;

          if (newFeedsFound)
          {
            OnNewFeedsReceivedEvent(new FeedsReceivedEventArgs(subscription, newFeeds));
          }
        }

      }
      catch (WebException webex)
      {
        // Rethrown as a new WebException whose message is the full text of the original.
        throw new WebException(webex.ToString());
      }
    }

    private SubscriptionSettings GetRssSubscription(Stream responseStream, SubscriptionSettings rssSubscription)
    {
      try
      {
        var rssFeed = RssFeed.Read(responseStream);

        // Only the first channel is read; a feed with no channels leaves the subscription as it
        // was, or returns null when null was passed in.
        if ((rssFeed != null) && (rssFeed.Channels.Count > 0))
        {
          if (rssSubscription == null)
            rssSubscription = new SubscriptionSettings();

          // The caller must have set responseUrl before this point.
          rssSubscription.Url = responseUrl;

          // Each of these three fields is overwritten only when it already holds a non-null value.
          if (rssSubscription.Title != null)
            rssSubscription.Title = rssFeed.Channels[0].Title.ToString();
          if (rssSubscription.Description != null)
            rssSubscription.Description = rssFeed.Channels[0].Description;
          if (rssSubscription.LastBuildDate != null)
            rssSubscription.LastBuildDate = rssFeed.Channels[0].LastBuildDate.ToString();

          rssSubscription.FeedType = SubscriptionSettings.FeedFormat.RSS;


          // Items are rebuilt from scratch, so the old list is emptied first.
          rssSubscription.Feeds.Clear();
          
          foreach (RssItem rssItem in rssFeed.Channels[0].Items)
          {
            rssSubscription.Feeds.Add(new FeedSettings(rssItem.Link.ToString(), rssItem.Title, rssItem.Description, rssItem.PubDate.ToString(), rssItem.Author));
          }
        }

        return rssSubscription;
      }
      catch (WebException webex)
      {
        throw new WebException(webex.ToString());
      }
      catch (Exception ex)
      {
        // Any other exception becomes a plain Exception carrying the original's text.
        throw new Exception(ex.ToString());
      }
      finally
      {

        // The stream is closed on every path.
        responseStream.Close();
      }
    }

    public SubscriptionSettings GetSubscription(SubscriptionSettings subscription)
    {
      Stream responseStream;

      // For an unknown format the feed is downloaded once just to read its root element;
      // GetFeedFormat closes that stream, so a second request below fetches the content to parse,
      // and the detected format is stored on the subscription.
      if (subscription.FeedType == SubscriptionSettings.FeedFormat.Unknown)
      {
        responseStream = WebFunctions.GetResponseStream(subscription.Url, subscription.Authentication.UserName, subscription.Authentication.Password);
        var feedFormat = GetFeedFormat(responseStream);
        subscription.FeedType = feedFormat;
      }

      responseStream = WebFunctions.GetResponseStream(subscription.Url, subscription.Authentication.UserName, subscription.Authentication.Password);

      responseUrl = subscription.Url;

      // Anything not marked Atom is parsed as RSS.
      if (subscription.FeedType == SubscriptionSettings.FeedFormat.Atom)
      {
        subscription = GetAtomSubscription(responseStream, subscription);
      }
      else
      {
        subscription = GetRssSubscription(responseStream, subscription);
      }

      if (subscription != null)
      {
        return subscription;
      }

      return null;
    }

    private void UpdateSubscriptionSettings(SubscriptionSettings subscription, SubscriptionSettings oldSubscription)
    {

      if (oldSubscription.AlertSettings != null)
        subscription.AlertSettings = oldSubscription.AlertSettings;
      if (oldSubscription.SyncSettings != null)
        subscription.SyncSettings = oldSubscription.SyncSettings;
      if (oldSubscription.Authentication != null)
        subscription.Authentication = oldSubscription.Authentication;
      if (oldSubscription.Tags != null)
        subscription.Tags = oldSubscription.Tags;
    }

    /// <summary>
    /// Unlike the other overload, the format is always detected first, costing two requests, and a
    /// new subscription object is filled.
    /// </summary>
    public SubscriptionSettings GetSubscription(string url, string userName, string password)
    {
      SubscriptionSettings subscription;

      Stream responseStream = WebFunctions.GetResponseStream(url, userName, password);

      var feedFormat = GetFeedFormat(responseStream);

      responseStream = WebFunctions.GetResponseStream(url, userName, password);

      responseUrl = url;

      if (feedFormat == SubscriptionSettings.FeedFormat.Atom)
      {
        subscription = GetAtomSubscription(responseStream, new SubscriptionSettings());
      }
      else
      {
        subscription = GetRssSubscription(responseStream, new SubscriptionSettings());
      }

      // Credentials and format are applied after parsing, because the parsers build the
      // subscription without them.
      subscription.Authentication.Password = password;
      subscription.Authentication.UserName = userName;
      subscription.FeedType = feedFormat;

      return subscription;
    }

    public void AddSubscription(SubscriptionSettings subscription)
    {
      // Shares its lock with the removal and import paths, so only one of them changes the section
      // at a time.
      lock (lockObject)
      {
        try
        {
          IsSynchronizing = true;
          // Replaces any entry with the same url or appends a new one; nothing is saved to disk
          // here.
          UpdateSubscriptionSection(subscription);
          OnSubscriptionAddedEvent(new SubscriptionAddedEventArgs(subscription));
        }
        catch (Exception e)
        {
          throw e;
        }
        finally
        {
          IsSynchronizing = false;
        }
      }
    }

    public void AddSubscription(string url, string userName, string password, string tags)
    {
      lock (lockObject)
      {
        try
        {
          IsSynchronizing = true;

          SubscriptionSettings subscription = GetSubscription(url, userName, password);
          
          // New subscriptions get the default alert and sync options (auto-sync on, 1440-minute
          // refresh) before their tags are set.
          SetAlertSettings(subscription, new SubscriptionAlertSettings());
          SetSyncSettings(subscription, new SubscriptionSyncSettings());
          SetSubscriptionTags(subscription, tags);
          
          // Marking it synced now means the timer first refreshes it after SyncRefresh minutes.
          subscription.SyncSettings.LastSync = DateTime.Now;
          
          UpdateSubscriptionSection(subscription);
          OnSubscriptionAddedEvent(new SubscriptionAddedEventArgs(subscription));
        }
        catch (WebException webex)
        {
          throw webex;
        }
        catch (Exception exc)
        {
          throw exc;
        }
        finally
        {
          IsSynchronizing = false;
        }
      }
    }

    public void AddSubscription(string url, string tags)
    {
      AddSubscription(url, string.Empty, string.Empty, tags);
    }

    public void SetSyncSettings(SubscriptionSettings subscription, SubscriptionSyncSettings syncSettings)
    {
      // Values are copied onto the subscription's existing SyncSettings; LastSync is left
      // untouched.
      subscription.SyncSettings.AutoSync = syncSettings.AutoSync;
      subscription.SyncSettings.SyncRefresh = syncSettings.SyncRefresh;
    }

    public void SetAuthenticationSettings(SubscriptionSettings subscription, SubscriptionAuthenticationSettings authSettings)
    {
      subscription.Authentication.UserName = authSettings.UserName;
      subscription.Authentication.Password = authSettings.Password;
    }

    /// <summary>
    /// sets alert settings for a subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="alertSettings"></param>
    public void SetAlertSettings(SubscriptionSettings subscription, SubscriptionAlertSettings alertSettings)
    {
      subscription.AlertSettings.GenerateAlerts = alertSettings.GenerateAlerts;
      subscription.AlertSettings.AlertForAll = alertSettings.AlertForAll;
      // Keywords are appended, keeping any already present.
      SetAlertKeywords(subscription, alertSettings.Keywords);
    }

    public void SetSubscriptionTags(SubscriptionSettings subscription, string tags)
    {
      subscription.Tags = tags;
    }

    /// <summary>
    /// sets alert keywords for a subscription
    /// </summary>
    /// <param name="subscription"></param>
    /// <param name="keywordCollection"></param>
    public void SetAlertKeywords(SubscriptionSettings subscription, AlertKeywordCollection keywordCollection)
    {
      foreach (AlertKeyword keyword in keywordCollection)
      {
        subscription.AlertSettings.Keywords.Add(keyword);
      }
    }

    private static SubscriptionSettings.FeedFormat GetFeedFormat(Stream responseStream)
    {
      try
      {
        var doc = new XmlDocument();
        // No external entities or DTDs are fetched while the document loads.
        doc.XmlResolver = null;
        doc.Load(responseStream);

        XmlElement root = doc.DocumentElement;
        // The test is on the root's qualified name: exactly "feed" means Atom, and any other root,
        // including a prefixed feed element, is treated as RSS.
        if (root.Name.Equals("feed"))
        {
          return SubscriptionSettings.FeedFormat.Atom;
        }
        else
        {
          return SubscriptionSettings.FeedFormat.RSS;
        }
      }
      catch (XmlException xmlEx)
      {
        throw xmlEx;
      }
      finally
      {
        responseStream.Close();
      }
    }

    public void RemoveSubscription(SubscriptionSettings subscription)
    {
      lock (lockObject)
      {
        // Lookup and removal both use the url key.
        if (Subscriptions != null && Subscriptions.IndexOf(subscription) != -1)
        {
          Subscriptions.Remove(subscription);
        }
      }
    }

    public void RemoveSubscription(string url)
    {
      if (Subscriptions != null)
      {
        // Null when the url is unknown, in which case nothing is removed.
        SubscriptionSettings setting = Subscriptions[url];
        if (setting != null)
        {
          Subscriptions.Remove(setting);
        }
      }
    }

    public void UpdateSubscriptionSection(SubscriptionSettingsCollection subscriptions)
    {
      try
      {
        if (subscriptions != null)
        {
          // Builds the new list from the current section, drops entries whose url matches one
          // being updated, then appends the updated ones, so they move to the end. Example:
          // current A, B, C updated with B' gives A, C, B'.
          var newSection = new SubscriptionsSection();
          var oldSection = (SubscriptionsSection) config.GetSection(subscriptionSectionName);
          if (oldSection != null)
          {
            for (int i = 0; i < oldSection.Subscriptions.Count; i++)
            {
              newSection.Subscriptions.Add(oldSection.Subscriptions[i]);
            }
          }

          foreach (SubscriptionSettings setting in subscriptions)
          {
            if (newSection.Subscriptions.IndexOf(setting) != -1)
              newSection.Subscriptions.Remove(setting);
          }

          foreach (SubscriptionSettings setting in subscriptions)
          {
            newSection.Subscriptions.Add(setting);
          }

          // Writes the combined list through the private overload.
          UpdateSubscriptionSection(newSection);
        }
      }
      catch (ConfigurationErrorsException cex)
      {
        throw cex;
      }
    }

    private void UpdateSubscriptionSection(SubscriptionsSection subscriptionsSection)
    {
      if (subscriptionsSection != null)
      {
        // When no section is registered the given one is added as it is; otherwise the registered
        // one is emptied entry by entry and refilled with the given entries in their order.
        var currentSection = (SubscriptionsSection) config.GetSection(subscriptionSectionName);

        //Mono keeps a removed section's declaration, so a declared section is refilled in place
        if (currentSection == null)
          config.Sections.Add(subscriptionSectionName, subscriptionsSection);
        else
        {
          while (currentSection.Subscriptions.Count > 0)
            currentSection.Subscriptions.Remove(currentSection.Subscriptions[0]);
          foreach (SubscriptionSettings subscription in subscriptionsSection.Subscriptions)
            currentSection.Subscriptions.Add(subscription);
        }
      }
    }

    public void UpdateSubscriptionSection(SubscriptionSettings subscription)
    {

      if (subscription != null)
      {
        // Replacement by url: an existing entry is removed and the new one appended at the end.
        if (Subscriptions.IndexOf(subscription) != -1)
        {
          Subscriptions.Remove(subscription);
        }

        Subscriptions.Add(subscription);
      }
    }

    public void ExportConfig(string filePath)
    {
      // Full mode with forceSaveAll writes every section and setting, not just the changed ones.
      config.SaveAs(filePath, ConfigurationSaveMode.Full, true);
    }

    public void ExportSubscriptionSection(string xmlFilePath)
    {
      ConfigurationManager.RefreshSection(subscriptionSectionName);
      // In-memory changes are saved before the configuration is reopened from disk; reopening
      // first would discard them.
      SaveConfigFile(ConfigurationSaveMode.Full);
      config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

      // The raw XML of the freshly loaded section is written, overwriting the target file.
      string xml = SubscriptionSection.SectionInformation.GetRawXml();

      var outStream = new StreamWriter(xmlFilePath, false);
      outStream.Write(xml);
      outStream.Close();
    }

    public void CancelSync()
    {
      try
      {
        // The worker is only asked to stop; DoWork does not check for cancellation, so the running
        // batch finishes and the completion handler then discards its results.
        if (synchronizationWorker != null && synchronizationWorker.IsBusy)
          synchronizationWorker.CancelAsync();

        // Pending requests are dropped, and any exception in this method is swallowed.
        if (subscriptionQueue != null && subscriptionQueue.Count > 0)
          subscriptionQueue.Clear();
      }
      catch { }
    }

    public void ImportSubscriptionSection(string xmlFilePath)
    {
      // Cancellation is only requested here, not waited for.
      if (IsSynchronizing)
        synchronizationWorker.CancelAsync();

      lock (lockObject)
      {
        if (File.Exists(xmlFilePath))
        {
          var xmlBuilder = new StringBuilder();
          var xmlInputStream = new StreamReader(xmlFilePath, true);

          // ReadLine drops line endings, so the file's lines are joined with no separator.
          while (xmlInputStream.Peek() > -1)
          {
            xmlBuilder.Append(xmlInputStream.ReadLine());
          }
          xmlInputStream.Close();

          try
          {
            //Mono's SetRawXml leaves the stored section as it was: read the section from a file of its own and refill the stored one
            string importPath = Path.GetTempFileName();
            // The temporary file declares the section with this assembly's SubscriptionsSection
            // type, so the configuration system can parse the imported XML as that section.
            File.WriteAllText(importPath, "<configuration><configSections><section name=\"" + subscriptionSectionName + "\" type=\"" + typeof(SubscriptionsSection).AssemblyQualifiedName + "\" /></configSections>" + xmlBuilder + "</configuration>");
            var importMap = new ExeConfigurationFileMap();
            importMap.ExeConfigFilename = importPath;
            try
            {
              // The imported entries replace the entries of the current section.
              UpdateSubscriptionSection((SubscriptionsSection) ConfigurationManager.OpenMappedExeConfiguration(importMap, ConfigurationUserLevel.None).GetSection(subscriptionSectionName));
            }
            finally
            {
              // The temporary file is deleted even when loading fails.
              File.Delete(importPath);
            }
            ConfigurationManager.RefreshSection(subscriptionSectionName);
            // Saved to disk right away, unlike adding and removing.
            SaveConfigFile(ConfigurationSaveMode.Full);
          }
          catch (ArgumentException aex)
          {
            throw aex;
          }
        }
        else
        {
          // Raised inside the lock when the path does not exist.
          throw new FileNotFoundException("File " + xmlFilePath + " does not exist");
        }
      }
    }

    public void ImportConfig(string fileName)
    {
      try
      {

        config = ConfigurationManager.OpenExeConfiguration(fileName);

        // The file overwrites the application's configuration file in the folder of the executing
        // assembly, and the field is then reopened so later reads see its contents.
        File.Copy(fileName, Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Cynerel.exe.config"), true);

        config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
      }
      catch (ConfigurationErrorsException ex)
      {
        throw ex;
      }
    }

    public void SaveConfigFile(ConfigurationSaveMode saveMode)
    {
      try
      {
        // If saving in the requested mode fails, one retry in Full mode is made; a second failure
        // is rethrown.
        config.Save(saveMode);
      }
      catch (ConfigurationErrorsException)
      {
        try
        {
          config.Save(ConfigurationSaveMode.Full);
        }
        catch (ConfigurationErrorsException x)
        {
          throw x;
        }
      }
    }

    private SubscriptionSettings GetAtomSubscription(Stream responseStream, SubscriptionSettings subscription)
    {
      try
      {
        var feed = AtomFeed.Load(responseStream);
        if (subscription == null)
          subscription = new SubscriptionSettings();

        // Feed-level title, tagline and modified time are copied, and the items are rebuilt after
        // the old list is cleared.
        subscription.Title = feed.Title.Content;
        subscription.Description = feed.Tagline.Content;
        subscription.LastBuildDate = feed.Modified.DateTime.ToString();
        subscription.Url = responseUrl;
        subscription.FeedType = SubscriptionSettings.FeedFormat.Atom;
        subscription.Feeds.Clear();
        
        foreach (AtomEntry entry in feed.Entries)
        {
          FeedSettings newFeed = new FeedSettings();
          
          // Each entry field is copied only when present, leaving the FeedSettings default
          // otherwise.
          if (entry.Title != null)
            newFeed.Title = entry.Title.Content;
          if (entry.Uri != null)
            newFeed.Url = entry.Uri.ToString();
          if (entry.Summary != null)
            newFeed.Description = entry.Summary.Content;
          if (entry.Modified != null)
            newFeed.PublishedDate = entry.Modified.DateTime.ToString();
          if (entry.Author != null)
            newFeed.Author = entry.Author.Name;
          subscription.Feeds.Add(newFeed);
        }

        return subscription;
      }
      catch (Exception ex)
      {
        // Every failure, web errors included, is rethrown as a plain Exception with the original's
        // text.
        throw new Exception(ex.ToString());
      }
      finally
      {
        responseStream.Close();
      }
    }
    #endregion

    public void Dispose()
    {
      // Stops the timer and releases the worker; a running batch is not cancelled here.
      syncTimer.Dispose();
      synchronizationWorker.Dispose();
    }
  }
}
