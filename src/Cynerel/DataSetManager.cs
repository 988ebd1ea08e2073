/*
 * Mirrors subscription settings into a FeedDataSet, one row per subscription plus child rows for
 * its feeds, login details, sync settings, alert settings and alert keywords, all tied together by
 * the subscription URL. SetDataSource clears the dataset and rebuilds it through AddSubscription,
 * while UpdateDataSet refreshes the sync date and replaces the feed rows of subscriptions that are
 * already loaded. AddAlerts fills a separate alert table from whichever feeds the caller passes
 * in. The methods share one scratch row field and one HTML parser, and only UpdateDataSet takes
 * the lock.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Qualalia.FeedManager.Configuration;
using Utilities;

namespace Cynerel
{	
	class DataSetManager
	{
		/// <summary>
		/// The dataset that every method reads and writes. It is handed in by the caller, so other
		/// code may use the same tables.
		/// </summary>
		FeedDataSet feedDataSet;
        /// <summary>
        /// Scratch row reused by AddSubscription, AddAuthenticationRow, AddSyncSettingRows,
        /// AddAlertSettingRows and IsExistingSubscription, so each call overwrites whatever the
        /// last one left there.
        /// </summary>
        DataRow row;
        private Utilities.HtmlParser htmlParser;
		/// <summary>
		/// Serialises calls to UpdateDataSet with each other; no other method here takes it.
		/// </summary>
		private object lockObject = new object();

        internal DataSetManager(FeedDataSet dataSet)
		{
			feedDataSet = dataSet;
            htmlParser = new HtmlParser();
		}	

        public void AddSubscription(SubscriptionSettings subscription)
        {
            try
            {
                try
                {
                    // The subscription row is added before any child rows, so children always
                    // point at a subscription URL that is already in the table.
                    row = feedDataSet.subscriptionTable.NewsubscriptionTableRow();
                    row[feedDataSet.subscriptionTable.SubscriptionUrlColumn.ColumnName] = subscription.Url;
                    row[feedDataSet.subscriptionTable.SubscriptionTitleColumn.ColumnName] = StringFunctions.RemoveControlChars(subscription.Title);
                    row[feedDataSet.subscriptionTable.SubscriptionLastBuildDateColumn.ColumnName] = subscription.LastBuildDate;					
                    row[feedDataSet.subscriptionTable.SubscriptionDescriptionColumn.ColumnName] = subscription.Description;					
                    row[feedDataSet.subscriptionTable.FeedFormatColumn.ColumnName] = subscription.FeedType.ToString();
                    row[feedDataSet.subscriptionTable.TagsColumn.ColumnName] = subscription.Tags;
                    
                    // If this URL is already in the table, the ConstraintException is swallowed
                    // below and the child rows are still added for the same URL.
                    feedDataSet.subscriptionTable.Rows.Add(row);
                }
                catch (ConstraintException)
                {
					//Duplicate row to be added
                }
                catch (Exception e)
                {
                    // Any other failure is rethrown as a plain Exception whose message holds the
                    // full original text, so callers cannot catch it by its original type.
                    throw new Exception(e.ToString());
                }
				
                // Feed rows skip duplicates one by one, but a failure in any of the later calls is
                // wrapped again by the outer catch and stops the calls after it.
                this.AddFeedRows(subscription);
                this.AddAuthenticationRow(subscription);
                this.AddSyncSettingRows(subscription);
                this.AddAlertSettingRows(subscription);
                this.AddSubscriptionKeywordsRows(subscription);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }

        }

		private void AddFeedRows(SubscriptionSettings subscription)
		{
			// A subscription with no feed list adds no feed rows; the other child tables are still
			// filled by the caller.
			if (subscription.Feeds == null)
				return;
			
			foreach(FeedSettings feedSetting in subscription.Feeds)
			{
				try
				{
					FeedDataSet.feedTableRow newFeedRow = feedDataSet.feedTable.NewfeedTableRow();
                    newFeedRow.FeedUrl = feedSetting.Url;				
                    newFeedRow.FeedTitle = StringFunctions.RemoveControlChars(feedSetting.Title);
                    
                    // Title and author always end with a line break, and the check stops a second
                    // one being appended when the text already has one. SetDataSource applies the
                    // same rule to rows loaded by other paths.
                    if(!newFeedRow.FeedTitle.EndsWith(Environment.NewLine))
                        newFeedRow.FeedTitle += Environment.NewLine;
					
                    newFeedRow.FeedDescription = feedSetting.Description;	
                    // Links the feed to its subscription; RemoveFeeds later finds these rows
                    // through the subscription-to-feed relation.
                    newFeedRow.SubscriptionUrl = subscription.Url;					
                    // The text date is parsed here, with a fallback to the current time when it
                    // cannot be read.
                    newFeedRow.FeedPublishedDate = ConvertPubDate(feedSetting.PublishedDate);					
                    newFeedRow.Author = feedSetting.Author;

                    if (!newFeedRow.Author.EndsWith(Environment.NewLine))
                        newFeedRow.Author += Environment.NewLine;
					
                    feedDataSet.feedTable.Rows.Add(newFeedRow);
				}
				catch (ConstraintException)
				{
					//Thrown for duplicate feed rows
				}
			}
		}
		
		private void AddAuthenticationRow(SubscriptionSettings subscription)
		{
			try
			{
				row = feedDataSet.authenticationTable.NewauthenticationTableRow();
                // Reads Authentication without a null check, so a subscription lacking it fails
                // here and the error is wrapped.
                row[feedDataSet.authenticationTable.UserNameColumn.ColumnName] = subscription.Authentication.UserName;
                row[feedDataSet.authenticationTable.PasswordColumn.ColumnName] = subscription.Authentication.Password;
                row[feedDataSet.authenticationTable.SubscriptionUrlColumn.ColumnName] = subscription.Url;
				
                feedDataSet.authenticationTable.Rows.Add(row);
			}
			catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
		}

        private void AddSyncSettingRows(SubscriptionSettings subscription)
        {
            try
            {
                row = feedDataSet.syncSettingsTable.NewsyncSettingsTableRow();
                row[feedDataSet.syncSettingsTable.SubscriptionUrlColumn.ColumnName] = subscription.Url;
                row[feedDataSet.syncSettingsTable.AutoSyncColumn.ColumnName] = subscription.SyncSettings.AutoSync;
                row[feedDataSet.syncSettingsTable.LastSyncDateColumn.ColumnName] = subscription.SyncSettings.LastSync;
                row[feedDataSet.syncSettingsTable.SyncRefreshColumn.ColumnName] = subscription.SyncSettings.SyncRefresh;
				
                feedDataSet.syncSettingsTable.Rows.Add(row);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        private void AddAlertSettingRows(SubscriptionSettings subscription)
        {
            try
            {
                row = feedDataSet.alertSettingsTable.NewalertSettingsTableRow();
                row[feedDataSet.alertSettingsTable.SubscriptionUrlColumn.ColumnName] = subscription.Url;
                row[feedDataSet.alertSettingsTable.GenerateAlertsColumn.ColumnName] = subscription.AlertSettings.GenerateAlerts;
                row[feedDataSet.alertSettingsTable.AlertOnAllColumn.ColumnName] = subscription.AlertSettings.AlertForAll;
				
                feedDataSet.alertSettingsTable.Rows.Add(row);
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        private void AddSubscriptionKeywordsRows(SubscriptionSettings subscription)
        {
            try
            {
				FeedDataSet.subscriptionKeywordsTableRow newSubscriptionKeywordsRow;
				
                // Adds one keyword row per alert keyword, all with the same subscription URL; an
                // empty list adds nothing.
                foreach (AlertKeyword keyword in subscription.AlertSettings.Keywords)
                {
                    newSubscriptionKeywordsRow = feedDataSet.subscriptionKeywordsTable.NewsubscriptionKeywordsTableRow();
                    newSubscriptionKeywordsRow[feedDataSet.subscriptionKeywordsTable.SubscriptionUrlColumn.ColumnName] = subscription.Url;
                    newSubscriptionKeywordsRow[feedDataSet.subscriptionKeywordsTable.KeywordColumn.ColumnName] = keyword.Keyword;
                    feedDataSet.subscriptionKeywordsTable.AddsubscriptionKeywordsTableRow(newSubscriptionKeywordsRow);
                }
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// Builds alert rows only for the feeds passed in, not for every feed of the subscription.
        /// Duplicate keys are skipped per feed so the rest of the list still goes in.
        /// </summary>
        internal void AddAlerts(SubscriptionSettings subscription, FeedSettingsCollection feeds)
        {
            try
            {
                DataRow newAlertRow;

                foreach (FeedSettings feedSetting in feeds)
                {
                    try
                    {
                        newAlertRow = feedDataSet.alertTable.NewalertTableRow();
                        newAlertRow[feedDataSet.alertTable.FeedUrlColumn.ColumnName] = feedSetting.Url;
                        newAlertRow[feedDataSet.alertTable.FeedTitleColumn.ColumnName] = StringFunctions.RemoveControlChars(feedSetting.Title);
                        // Only the description is stripped of HTML. The published date below is
                        // stored as given, without going through ConvertPubDate.
                        newAlertRow[feedDataSet.alertTable.FeedDescriptionColumn.ColumnName] = htmlParser.RemoveHtml(feedSetting.Description);
                        newAlertRow[feedDataSet.alertTable.SubscriptionTitleColumn.ColumnName] = subscription.Title;
                        newAlertRow[feedDataSet.alertTable.FeedPublishedDateColumn.ColumnName] = feedSetting.PublishedDate;
                        newAlertRow[feedDataSet.alertTable.AuthorColumn.ColumnName] = feedSetting.Author;
                        feedDataSet.alertTable.Rows.Add(newAlertRow);
                    }
                    catch (ConstraintException)
                    {
						//Thrown for duplicate keys
                    }
                }

            }
            catch (Exception e)
            {
                // Rethrows the caught exception itself instead of wrapping it the way the other
                // methods do.
                throw e;
            }
        }

        /// <summary>
        /// Does nothing for a URL that is not already loaded; new subscriptions only enter through
        /// AddSubscription or SetDataSource.
        /// </summary>
        internal void UpdateSubscription(SubscriptionSettings subscription)
        {
            try
            {
                FeedDataSet.subscriptionTableRow subscriptionRow;

                subscriptionRow = feedDataSet.subscriptionTable.FindBySubscriptionUrl(subscription.Url);

                if (subscriptionRow != null)
                {
					//Update FeedLastSync time
					FeedDataSet.syncSettingsTableRow[] syncRows = subscriptionRow.GetsyncSettingsTableRows();
					
					// Only the first sync row of the subscription gets the new last-sync time.
					if (syncRows != null)
						syncRows[0].LastSyncDate = subscription.SyncSettings.LastSync;
					
					// Feeds are replaced rather than merged: every feed row under this URL is
					// removed, and then the current feed list is added back.
					this.RemoveFeeds(subscription.Url);
					this.AddFeedRows(subscription);
                }
            }
            catch (ConstraintException)
            {
            }
            catch (Exception e)
            {
                throw new Exception(e.ToString());
            }
        }

        /// <summary>
        /// A null collection leaves the existing rows in place, but the line-break pass below still
        /// runs over them.
        /// </summary>
        internal void SetDataSource(SubscriptionSettingsCollection subscriptions)
        {
			try
			{
	            if (subscriptions != null)
	            {
	            	// Empties every table of the dataset before reloading, so subscriptions
	            	// missing from the new collection disappear.
	            	feedDataSet.Clear();
	            	for (int i = 0; i < subscriptions.Count; i++)
	            	{
	            		this.AddSubscription(subscriptions[i]);
	            	}
	            }
								
				//Ensure CRLF Exists on every feed.
				foreach(FeedDataSet.feedTableRow row in feedDataSet.feedTable.Rows)
				{
					if(!row.FeedTitle.EndsWith(Environment.NewLine))
						row.FeedTitle += Environment.NewLine;
					
					if(!row.Author.EndsWith(Environment.NewLine))
						row.Author += Environment.NewLine;
				}
			}
			catch(Exception e)
			{
				throw new Exception(e.ToString());
			}
        }

        /// <summary>
        /// Null entries in the collection are skipped. Each subscription is updated on its own, so
        /// a ConstraintException in one does not stop the rest.
        /// </summary>
        internal void UpdateDataSet(SubscriptionSettingsCollection subscriptions)
        {
			lock(lockObject)
			{
	            foreach (SubscriptionSettings subscription in subscriptions)
	            {
	                if (subscription != null)
	                    this.UpdateSubscription(subscription);
	            }
			}
        }

		/// <summary>
		/// Finds the feed rows through the named relation rather than by scanning the feed table.
		/// If the URL is unknown, the lookup gives null and the resulting exception is swallowed,
		/// so nothing is removed.
		/// </summary>
		private void RemoveFeeds(string subscriptionUrl)
		{
			try
			{
				FeedDataSet.subscriptionTableRow subscriptionRow;

                subscriptionRow = feedDataSet.subscriptionTable.FindBySubscriptionUrl(subscriptionUrl);

                DataRow[] foundRows = subscriptionRow.GetChildRows("FK_subscriptionTable_feedTable");

                if (foundRows != null)
                {
                    foreach (DataRow row in foundRows)
                    {
                        feedDataSet.feedTable.Rows.Remove(row);
                    }
                }
			}
			catch(Exception)
			{
			}
		}		

        /// <summary>
        /// First tries the whole string. If that fails, it drops the text up to the first space and
        /// after the last space and tries again. For example, "Day, D Mon YYYY hh:mm:ss ZONE"
        /// becomes "D Mon YYYY hh:mm:ss" with the day name and zone removed.
        /// </summary>
        private DateTime ConvertPubDate(string publishedDate)
        {
            try
            {
                return Convert.ToDateTime(publishedDate);
            }
            catch (FormatException)
            {
                try
                {
					// A string with no space makes IndexOf return -1, Substring then throws
					// ArgumentOutOfRangeException, and the method falls back to the current time.
					string newDateTime = publishedDate.Substring(publishedDate.IndexOf(" "), publishedDate.Length - publishedDate.IndexOf(" ")).Trim();
					newDateTime = newDateTime.Substring(0, newDateTime.LastIndexOf(" "));
					
					return Convert.ToDateTime(newDateTime);
                }
                catch (FormatException)
                {
                    // An unreadable date becomes the moment of loading, so the feed sorts as
                    // newest rather than failing.
                    return DateTime.Now;
                }
                catch (ArgumentOutOfRangeException)
                {
                    return DateTime.Now;
                }
            }
        }

        /// <summary>
        /// The lookup result is kept in the shared row field as a side effect.
        /// </summary>
        internal bool IsExistingSubscription(string url)
        {
            this.row = feedDataSet.subscriptionTable.FindBySubscriptionUrl(url);

            if (this.row == null)
                return false;

            return true;
        }

        internal void RemoveSubscription(String url)
        {
            feedDataSet.subscriptionTable.Rows.Remove(feedDataSet.subscriptionTable.FindBySubscriptionUrl(url));
        }
    }
}
