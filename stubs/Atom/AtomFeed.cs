// Stand-in for Atom.NET's Atom.Core: only the members that Qualalia.FeedManager calls.
// Reading Atom 1.0 is handed on to System.ServiceModel.Syndication: subtitle as Tagline,
// updated as Modified, the entry's first link as Uri. A missing text is "".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Xml;

namespace Atom.Core
{
    public class AtomFeed
    {
        public AtomContentConstruct Title { get; private set; }
        public AtomContentConstruct Tagline { get; private set; }
        public AtomDateConstruct Modified { get; private set; }
        public List<AtomEntry> Entries { get; } = new List<AtomEntry>();

        /// <summary>
        /// Reads only Atom 1.0 through Atom10FeedFormatter, filling Tagline and Modified from
        /// subtitle and updated, whereas Atom.NET parses the Atom 0.3 tagline and modified
        /// elements.
        /// </summary>
        public static AtomFeed Load(Stream stream)
        {
            Atom10FeedFormatter formatter = new Atom10FeedFormatter();
            using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                formatter.ReadFrom(reader);
            }
            SyndicationFeed feed = formatter.Feed;

            AtomFeed atomFeed = new AtomFeed();
            atomFeed.Title = new AtomContentConstruct(feed.Title);
            atomFeed.Tagline = new AtomContentConstruct(feed.Description);
            atomFeed.Modified = new AtomDateConstruct(feed.LastUpdatedTime);
            foreach (SyndicationItem item in feed.Items)
            {
                AtomEntry entry = new AtomEntry();
                entry.Title = new AtomContentConstruct(item.Title);
                entry.Uri = item.Links.Select(l => l.Uri).FirstOrDefault();
                entry.Summary = new AtomContentConstruct(item.Summary);
                entry.Modified = new AtomDateConstruct(item.LastUpdatedTime);
                SyndicationPerson author = item.Authors.Concat(feed.Authors).FirstOrDefault();
                if (author != null)
                    entry.Author = new AtomPersonConstruct(author.Name ?? author.Email ?? "");
                atomFeed.Entries.Add(entry);
            }
            return atomFeed;
        }
    }

    public class AtomEntry
    {
        public AtomContentConstruct Title { get; set; }
        public Uri Uri { get; set; }
        public AtomContentConstruct Summary { get; set; }
        public AtomDateConstruct Modified { get; set; }
        public AtomPersonConstruct Author { get; set; }
    }

    public class AtomContentConstruct
    {
        public AtomContentConstruct(TextSyndicationContent content)
        {
            Content = content == null ? "" : content.Text ?? "";
        }

        public string Content { get; private set; }
    }

    public class AtomDateConstruct
    {
        public AtomDateConstruct(DateTimeOffset date)
        {
            DateTime = date == DateTimeOffset.MinValue ? DateTime.MinValue : date.LocalDateTime;
        }

        public DateTime DateTime { get; private set; }
    }

    public class AtomPersonConstruct
    {
        public AtomPersonConstruct(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
