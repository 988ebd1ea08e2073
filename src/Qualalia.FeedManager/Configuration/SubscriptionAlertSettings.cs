/*
 * Holds a subscription's alert options as a configuration element: two required flags,
 * generateAlerts and alertForAll, and a nested keyword collection. Descriptors are built once in
 * the static constructor, and each property goes through the base indexer with its descriptor.
 */
using System.Xml.Serialization;
using System.Configuration;

using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager.Configuration
{
  public class SubscriptionAlertSettings : ConfigurationElement
  {
    private static readonly ConfigurationProperty _generateAlerts;
    private static readonly ConfigurationProperty _alertForAll;
    private static readonly ConfigurationProperty _keywords;
    private static ConfigurationPropertyCollection _properties;


    static SubscriptionAlertSettings()
    {
      // Both flags are required attributes, so an alertSettings element missing either one fails
      // when loaded even though false is given as a default.
      _generateAlerts = new ConfigurationProperty("generateAlerts", typeof(bool), false, ConfigurationPropertyOptions.IsRequired);
      _alertForAll = new ConfigurationProperty("alertForAll", typeof(bool), false, ConfigurationPropertyOptions.IsRequired);
      _keywords = new ConfigurationProperty("keywords", typeof(AlertKeywordCollection));

      _properties = new ConfigurationPropertyCollection();
      _properties.Add(_generateAlerts);
      _properties.Add(_alertForAll);
      _properties.Add(_keywords);
    }


    public SubscriptionAlertSettings()
      : base()
    {
    }

    [ConfigurationProperty("generateAlerts", IsRequired = true, DefaultValue = false, Options = ConfigurationPropertyOptions.IsRequired)]
    public bool GenerateAlerts
    {
      get { return (bool)base[_generateAlerts]; }
      set { base[_generateAlerts] = value; }
    }

    [ConfigurationProperty("alertForAll", IsRequired = true, DefaultValue = false, Options = ConfigurationPropertyOptions.IsRequired)]
    public bool AlertForAll
    {
      get { return (bool)base[_alertForAll]; }
      set { base[_alertForAll] = value; }
    }

    /// <summary>
    /// Returns the nested keywords collection element; the configuration system creates it, so it
    /// can be read even when no keywords element is written.
    /// </summary>
    [ConfigurationProperty("keywords")]
    public AlertKeywordCollection Keywords
    {
      get { return (AlertKeywordCollection)base[_keywords]; }
      set { base[_keywords] = value; }
    }
  }
}
