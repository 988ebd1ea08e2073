/*
 * Describes one feed entry as a configuration element with a required url and optional title,
 * description, published date and author, all held as strings. The static constructor creates the
 * descriptors once. Each property accessor reads or writes through the base indexer with its
 * descriptor, so the same descriptor objects serve all instances. The constructors only set
 * properties, leaving any attribute they skip at its default.
 */
using System.Xml.Serialization;
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
  public class FeedSettings : ConfigurationElement
  {
    /// <summary>
    /// Descriptors shared by every instance; each accessor below uses one as the key into the base
    /// element's value store.
    /// </summary>
    private static readonly ConfigurationProperty _url;
    private static readonly ConfigurationProperty _title;
    private static readonly ConfigurationProperty _description;
    private static readonly ConfigurationProperty _publishedDate;
    private static readonly ConfigurationProperty _author;
    private static ConfigurationPropertyCollection _properties;

    static FeedSettings()
    {
      // Url has no default and is marked required, so loading an element without a url attribute
      // makes the configuration system report an error.
      _url = new ConfigurationProperty("url", typeof(string), null, ConfigurationPropertyOptions.IsRequired);
      _title = new ConfigurationProperty("title", typeof(string), "", ConfigurationPropertyOptions.None);
      _description = new ConfigurationProperty("description", typeof(string), "", ConfigurationPropertyOptions.None);
      _publishedDate = new ConfigurationProperty("publishedDate", typeof(string), "", ConfigurationPropertyOptions.None);
      _author = new ConfigurationProperty("author", typeof(string), "", ConfigurationPropertyOptions.None);

      _properties = new ConfigurationPropertyCollection();
      _properties.Add(_url);
      _properties.Add(_title);
      _properties.Add(_description);
      _properties.Add(_publishedDate);
    }

    public FeedSettings()
      : base()
    {
    }

    /// <summary>
    /// PublishedDate and Author are not set here and keep their defaults.
    /// </summary>
    public FeedSettings(string url, string title, string description)
      : base()
    {
      this.Url = url;
      this.Description = description;
      this.Title = title;
    }

    public FeedSettings(string url, string title, string description, string pubDate, string author)
      : base()
    {
      this.Url = url;
      this.Description = description;
      this.Title = title;
      this.PublishedDate = pubDate;
      this.Author = author;
    }

    [ConfigurationProperty("url", IsRequired = true, DefaultValue = "", Options = ConfigurationPropertyOptions.IsRequired)]
    public string Url
    {
      get { return (string)base[_url]; }
      set { base[_url] = value; }
    }

    [ConfigurationProperty("description", IsRequired = false, DefaultValue = "", Options = ConfigurationPropertyOptions.None)]
    public string Description
    {
      get { return (string)base[_description]; }
      set { base[_description] = value; }
    }

    /// <summary>
    /// The date is kept as text exactly as configured; nothing here parses or checks its format.
    /// </summary>
    [ConfigurationProperty("publishedDate", IsRequired = false, DefaultValue = "", Options = ConfigurationPropertyOptions.None)]
    public string PublishedDate
    {
      get { return (string)base[_publishedDate]; }
      set { base[_publishedDate] = value; }
    }

    [ConfigurationProperty("title", IsRequired=false, DefaultValue="", Options=ConfigurationPropertyOptions.None)]
    public string Title
    {
      get { return (string)base[_title]; }
      set { base[_title] = value; }
    }

    [ConfigurationProperty("author", IsRequired = false, DefaultValue = "", Options = ConfigurationPropertyOptions.None)]
    public string Author
    {
      get { return (string)base[_author]; }
      set { base[_author] = value; }
    }
  }
}
