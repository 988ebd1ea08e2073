// Stand-in for RSS.NET's RssFeed, RssChannel and RssItem: only the members that
// Qualalia.FeedManager calls. Reading and writing RSS 2.0 is handed on to
// System.ServiceModel.Syndication. A missing text is "", a missing date DateTime.MinValue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;

namespace Rss
{
    public class RssFeed
    {
        public List<RssChannel> Channels { get; } = new List<RssChannel>();

        public static RssFeed Read(Stream stream)
        {
            Rss20FeedFormatter formatter = new Rss20FeedFormatter();
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                formatter.ReadFrom(reader);
            }
            SyndicationFeed feed = formatter.Feed;

            RssChannel channel = new RssChannel();
            channel.Title = Text(feed.Title);
            channel.Description = Text(feed.Description);
            channel.Link = Link(feed.Links);
            // The channel's pubDate is not read, so PubDate stays DateTime.MinValue after Read,
            // while RSS.NET fills it from the feed.
            channel.LastBuildDate = Date(feed.LastUpdatedTime);
            foreach (SyndicationItem entry in feed.Items)
            {
                RssItem item = new RssItem();
                item.Title = Text(entry.Title);
                item.Description = Text(entry.Summary);
                item.Link = Link(entry.Links);
                item.PubDate = Date(entry.PublishDate);
                item.Author = entry.Authors.Select(a => a.Email ?? a.Name).FirstOrDefault() ?? "";
                channel.Items.Add(item);
            }

            RssFeed rssFeed = new RssFeed();
            rssFeed.Channels.Add(channel);
            return rssFeed;
        }

        /// <summary>Writes the first channel as RSS 2.0 and closes the stream.</summary>
        public void Write(Stream stream)
        {
            RssChannel channel = Channels[0];
            SyndicationFeed feed = new SyndicationFeed(channel.Title, channel.Description, channel.Link);
            if (channel.LastBuildDate != DateTime.MinValue)
                feed.LastUpdatedTime = channel.LastBuildDate;
            if (channel.PubDate != DateTime.MinValue)
                feed.ElementExtensions.Add("pubDate", "", channel.PubDate.ToUniversalTime().ToString("R"));

            List<SyndicationItem> items = new List<SyndicationItem>();
            foreach (RssItem item in channel.Items)
            {
                SyndicationItem entry = new SyndicationItem(item.Title, item.Description, item.Link);
                if (item.PubDate != DateTime.MinValue)
                    entry.PublishDate = item.PubDate;
                if (!String.IsNullOrEmpty(item.Author))
                    entry.Authors.Add(new SyndicationPerson(item.Author));
                items.Add(entry);
            }
            feed.Items = items;

            using (XmlWriter writer = XmlWriter.Create(stream))
            {
                new Rss20FeedFormatter(feed, false).WriteTo(writer);
            }
            stream.Close();
        }

        private static string Text(TextSyndicationContent content)
        {
            return content == null ? "" : content.Text ?? "";
        }

        private static Uri Link(IEnumerable<SyndicationLink> links)
        {
            return links.Select(l => l.Uri).FirstOrDefault();
        }

        private static DateTime Date(DateTimeOffset date)
        {
            return date == DateTimeOffset.MinValue ? DateTime.MinValue : date.LocalDateTime;
        }
    }

    public class RssChannel
    {
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public Uri Link { get; set; }
        public DateTime PubDate { get; set; }
        public DateTime LastBuildDate { get; set; }
        public List<RssItem> Items { get; } = new List<RssItem>();
    }

    public class RssItem
    {
        public string Title { get; set; } = "";
        public Uri Link { get; set; }
        public string Description { get; set; } = "";
        public DateTime PubDate { get; set; }
        public string Author { get; set; } = "";
    }
}
