/*
 * Builds a single-channel RSS document from a subscription and its feeds, writes it to rss.xml
 * beside the running assembly, and returns a new stream opened on that file. When HTML removal is
 * on, every title and description goes through one HtmlParser that the ParseHtml setter creates on
 * first use. Blank item titles and descriptions become a single space, and a blank channel
 * description becomes "NA".
 */
using System;
using System.IO;
using System.Reflection;
using Utilities;
using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager
{
    /// <summary>
    /// Provides ability to create an RSS file based on contents of a <see cref="SubscriptionSettings"/>.
    /// </summary>
    public class FeedWriter
    {
        private HtmlParser parser;
        private bool parseHtml;
        /// <summary>
        /// Fixed path shared by every call, so each feed overwrites the file the previous one
        /// wrote.
        /// </summary>
        private string rssFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "rss.xml");

        /// <summary>
        /// Creates a new instance of <see cref="FeedWriter"/>.
        /// </summary>
        public FeedWriter()
        {

        }

        /// <summary>
        /// Creates a new instance of <see cref="FeedWriter"/>.
        /// </summary>
        /// <param name="removeHtml">True indicates to strip HTML out of feed contents.</param>
        public FeedWriter(bool removeHtml)
        {
            ParseHtml = removeHtml;
        }

        /// <summary>
        /// Gets and sets whether or not feed contents should have HTML tags removed.
        /// </summary>
        public bool ParseHtml
        {
            get { return this.parseHtml; }
            set 
            { 
                this.parseHtml = value;
                // The parser is created only once and is kept if ParseHtml is later turned off;
                // the default constructor leaves both the flag false and the parser null, so
                // RemoveHtml is never reached there.
                if (value && parser == null)
                {
                    parser = new HtmlParser();
                }
            }
        }

        /// <summary>
        /// Creates an RSS file based on contents of a <see cref="SubscriptionSettings"/>.
        /// </summary>
        /// <returns>File stream containing RSS.</returns>
        public Stream CreateRssFeed(SubscriptionSettings subscription)
        {
            Rss.RssChannel channel = new Rss.RssChannel();

            if (parseHtml)
                channel.Title = parser.RemoveHtml(subscription.Title);
            else
                channel.Title = subscription.Title;

            // Convert.ToDateTime gives DateTime.MinValue for null and throws FormatException for
            // text it cannot parse.
            channel.PubDate = Convert.ToDateTime(subscription.LastBuildDate);
            // Unlike the item link below, there is no empty check here, so a null or relative
            // subscription URL throws from the Uri constructor.
            channel.Link = new Uri(subscription.Url);

            if (String.IsNullOrEmpty(subscription.Description))
                channel.Description = "NA";
            else if (parseHtml)
                channel.Description = parser.RemoveHtml(subscription.Description);
            else
                channel.Description = subscription.Description;

            foreach (FeedSettings feed in subscription.Feeds)
            {
                Rss.RssItem item = new Rss.RssItem();
                if (String.IsNullOrEmpty(feed.Title))
                    item.Title = " ";
                else if (parseHtml)
                    item.Title = parser.RemoveHtml(feed.Title);
                else
                    item.Title = feed.Title;
                // An empty feed URL leaves the item without a link instead of throwing.
                if (String.IsNullOrEmpty(feed.Url))
                    item.Link = null;
                else
                    item.Link = new Uri(feed.Url);

                if (String.IsNullOrEmpty(feed.Description))
                    item.Description = " ";
                else if(parseHtml)
                    item.Description = parser.RemoveHtml(feed.Description);
                else
                    item.Description = feed.Description;

                item.PubDate = Convert.ToDateTime(feed.PublishedDate);
                item.Author = feed.Author;

                channel.Items.Add(item);
            }

            Rss.RssFeed rssFeed = new Rss.RssFeed();
            rssFeed.Channels.Add(channel);

            // FileMode.Create replaces any earlier rss.xml; the stream returned below is a second
            // handle opened at position 0, and the caller must dispose it.
            FileStream stream = new FileStream(rssFile, FileMode.Create);
            rssFeed.Write(stream);
            return new FileStream(rssFile, FileMode.Open);
        }
    }
}
