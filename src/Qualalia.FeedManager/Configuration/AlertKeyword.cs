/*
 * Wraps one optional keyword string as a configuration element: the static constructor builds the
 * shared "keyword" descriptor once, and the Keyword property reads and writes the value through
 * the base indexer using that descriptor.
 */
using System.Xml.Serialization;
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
  public class AlertKeyword : ConfigurationElement
  {
    private static readonly ConfigurationProperty _keyword;
    private static ConfigurationPropertyCollection _properties;

    static AlertKeyword()
    {
      _keyword = new ConfigurationProperty("keyword", typeof(string), null, ConfigurationPropertyOptions.None);

      _properties = new ConfigurationPropertyCollection();
      _properties.Add(_keyword);
    }

    public AlertKeyword()
      : base()
    {
    }
    
    /// <summary>
    /// Chains to the parameterless constructor so base initialisation is done before the keyword is
    /// stored.
    /// </summary>
    public AlertKeyword(string keyword)
      : this()
    {
      this.Keyword = keyword;
    }

    [ConfigurationProperty("keyword", IsRequired = false, DefaultValue = "", Options = ConfigurationPropertyOptions.None)]
    public string Keyword
    {
      get { return (string)base[_keyword]; }
      set { base[_keyword] = value; }
    }

  }
}
