/*
 * Stores a subscription's automatic-sync options as configuration attributes: whether it syncs
 * automatically (default true), the refresh interval (default 1440) and the time of the last sync.
 * FeedUtility's timer treats SyncRefresh as minutes, so the default makes a subscription due again
 * 24 hours after LastSync.
 */
using System;
using System.Xml.Serialization;
using System.Configuration;

using Qualalia.FeedManager.Configuration;

namespace Qualalia.FeedManager.Configuration
{
  public class SubscriptionSyncSettings : ConfigurationElement
  {
    private static readonly ConfigurationProperty _autoSync;
    private static readonly ConfigurationProperty _syncRefresh;
    private static readonly ConfigurationProperty _lastSync;
    private static ConfigurationPropertyCollection _properties;

    static SubscriptionSyncSettings()
    {
      // These static ConfigurationProperty objects carry the attribute names and defaults, and the
      // typed properties below read and write through them with the base indexer.
      _autoSync = new ConfigurationProperty("autoSync", typeof(bool), true, ConfigurationPropertyOptions.None);
      _syncRefresh = new ConfigurationProperty("syncRefresh", typeof(int), 1440);
      _lastSync = new ConfigurationProperty("lastSync", typeof(DateTime));

      _properties = new ConfigurationPropertyCollection();
      _properties.Add(_autoSync);
      _properties.Add(_syncRefresh);
      _properties.Add(_lastSync);
    }

    public SubscriptionSyncSettings()
      : base()
    {
    }

    [ConfigurationProperty("autoSync", IsRequired = false, DefaultValue = true, Options = ConfigurationPropertyOptions.None)]
    public bool AutoSync
    {
      get { return (bool)base[_autoSync]; }
      set { base[_autoSync] = value; }
    }

    [ConfigurationProperty("syncRefresh", IsRequired = false, DefaultValue = 1440)]
    public int SyncRefresh
    {
      get { return (int)base[_syncRefresh]; }
      set { base[_syncRefresh] = value; }
    }

    [ConfigurationProperty("lastSync", IsRequired = false)]
    public DateTime LastSync
    {
      get { return (DateTime)base[_lastSync]; }
      set { base[_lastSync] = value; }
    }
  }
}
