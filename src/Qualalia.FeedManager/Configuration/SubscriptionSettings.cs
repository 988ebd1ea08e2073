/*
 * Describes one feed subscription as a configuration element: its url, title, tags, description
 * and last build date as strings, a nested collection of feeds, nested alert, sync and
 * authentication elements, and the feed format. The static constructor creates every descriptor
 * once and registers them. Each property then reads or writes through the base indexer with its
 * descriptor. Nested elements are returned as the objects the base element holds, so changes made
 * through them stay with this subscription.
 */
using System.Xml.Serialization;
using System.Configuration;

using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager.Configuration
{
  public class SubscriptionSettings : ConfigurationElement
  {
    #region Constants
    /// <summary>
    /// Descriptors shared by all instances and used as keys into the base element's value store.
    /// </summary>
    private static readonly ConfigurationProperty _url;
    private static readonly ConfigurationProperty _title;
    private static readonly ConfigurationProperty _description;
    private static readonly ConfigurationProperty _lastBuildDate;
    private static readonly ConfigurationProperty _tags;
    private static readonly ConfigurationProperty _feeds;
    private static readonly ConfigurationProperty _authentication;
    private static readonly ConfigurationProperty _feedType;
    private static readonly ConfigurationProperty _alertSettings;
    private static readonly ConfigurationProperty _syncSettings;
    private static ConfigurationPropertyCollection _properties;
    #endregion

    static SubscriptionSettings()
    {
      // Url is both required and the key property, so it identifies the subscription; a missing
      // url attribute is a load error.
      _url = new ConfigurationProperty("url", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
      // Title is required too, so an element without a title attribute fails to load even though
      // an empty default is given.
      _title = new ConfigurationProperty("title", typeof(string), "", ConfigurationPropertyOptions.IsRequired);
      _tags = new ConfigurationProperty("tags", typeof(string), "", ConfigurationPropertyOptions.None);
      _description = new ConfigurationProperty("description", typeof(string), "", ConfigurationPropertyOptions.None);
      _lastBuildDate = new ConfigurationProperty("lastBuildDate", typeof(string), "", ConfigurationPropertyOptions.None);
      _feeds = new ConfigurationProperty("feeds", typeof(FeedSettingsCollection));
      _alertSettings = new ConfigurationProperty("alertSettings", typeof(SubscriptionAlertSettings));
      _syncSettings = new ConfigurationProperty("syncSettings", typeof(SubscriptionSyncSettings));
      _authentication = new ConfigurationProperty("authentication", typeof(SubscriptionAuthenticationSettings));
      // Unknown is the value read back from FeedType until a format is assigned or loaded.
      _feedType = new ConfigurationProperty("feedType", typeof(FeedFormat), FeedFormat.Unknown);

      _properties = new ConfigurationPropertyCollection();
      _properties.Add(_url);
      _properties.Add(_title);
      _properties.Add(_tags);
      _properties.Add(_description);
      _properties.Add(_lastBuildDate);
      _properties.Add(_feeds);
      _properties.Add(_alertSettings);
      _properties.Add(_syncSettings);
      _properties.Add(_authentication);
      _properties.Add(_feedType);
    }
    
    public SubscriptionSettings()
      : base()
    {
    }

    /// <summary>
    /// Only url, title and description are set; tags, last build date and feed type stay at their
    /// defaults, and nested elements are left to the configuration system.
    /// </summary>
    public SubscriptionSettings(string url, string title, string description)
      : base()
    {
      Url = url;
      Description = description;
      Title = title;
    }

    #region Nested Types
    /// <summary>
    /// Values are matched by name when read from the feedType attribute, for example
    /// feedType="Atom".
    /// </summary>
    public enum FeedFormat
    {
      RSS,
      Atom,
      Unknown
    }
    #endregion

    [ConfigurationProperty("url", IsRequired=true, IsKey=true, DefaultValue="", Options=ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey)]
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

    [ConfigurationProperty("title", IsRequired=true, DefaultValue="", Options=ConfigurationPropertyOptions.IsRequired)]
    public string Title
    {
      get { return (string)base[_title]; }
      set { base[_title] = value; }
    }

    /// <summary>
    /// All tags are held in one string; nothing here splits or validates it.
    /// </summary>
    [ConfigurationProperty("tags", IsRequired=false, DefaultValue="", Options=ConfigurationPropertyOptions.None)]
    public string Tags
    {
      get { return (string)base[_tags]; }
      set { base[_tags] = value; }
    }

    /// <summary>
    /// Kept as text; no date parsing happens here.
    /// </summary>
    [ConfigurationProperty("lastBuildDate", IsRequired = false, DefaultValue = "", Options = ConfigurationPropertyOptions.None)]
    public string LastBuildDate
    {
      get { return (string)base[_lastBuildDate]; }
      set { base[_lastBuildDate] = value; }
    }

    /// <summary>
    /// The nested feeds collection, read and written through the same descriptor mechanism as the
    /// scalar properties.
    /// </summary>
    [ConfigurationProperty("feeds", IsDefaultCollection=false)]
    public FeedSettingsCollection Feeds
    {
      get { return (FeedSettingsCollection)base[_feeds]; }
      set { base[_feeds] = value; }
    }

    [ConfigurationProperty("authentication", IsDefaultCollection=false)]
    public SubscriptionAuthenticationSettings Authentication
    {
      get { return (SubscriptionAuthenticationSettings)base[_authentication]; }
      set { base[_authentication] = value; }
    }

    [ConfigurationProperty("feedType", Options=ConfigurationPropertyOptions.IsRequired, DefaultValue = FeedFormat.Unknown)]
    public FeedFormat FeedType
    {
      get { return (FeedFormat)base[_feedType]; }
      set { base[_feedType] = value; }
    }

    /// <summary>
    /// Sync and alert settings are optional nested elements; the getters return the instance the
    /// base element holds for them.
    /// </summary>
    [ConfigurationProperty("syncSettings", IsRequired = false, IsDefaultCollection = false)]
    public SubscriptionSyncSettings SyncSettings
    {
      get { return (SubscriptionSyncSettings)base[_syncSettings]; }
      set { base[_syncSettings] = value; }
    }

    [ConfigurationProperty("alertSettings", IsRequired = false, IsDefaultCollection = false)]
    public SubscriptionAlertSettings AlertSettings
    {
      get { return (SubscriptionAlertSettings)base[_alertSettings]; }
      set { base[_alertSettings] = value;  }
    }
  }
}
