/*
 * Keeps the configuration list of SubscriptionSettings, keyed by each subscription's Url alone, so
 * two subscriptions with the same Url are one entry for lookup, IndexOf and removal. FeedUtility
 * relies on this key to find, replace and de-duplicate subscriptions, and builds fresh instances
 * of this collection as scratch lists during synchronization. Items read from configuration are
 * created through CreateNewElement, and the collection declares no configuration properties of its
 * own.
 */
using System;
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
    /// <summary>
    /// Provides a collection of <see cref="SubscriptionSettings"/> objects.
    /// </summary>
    [ConfigurationCollection(typeof(SubscriptionSettings))]
    public class SubscriptionSettingsCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Shared by every instance; each constructor call replaces it with a new empty collection,
        /// and Properties returns the latest one.
        /// </summary>
        private static ConfigurationPropertyCollection _properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionSettingsCollection"/> class.
        /// </summary>
        public SubscriptionSettingsCollection()
        {
            _properties = new ConfigurationPropertyCollection();
        }

        /// <summary>
        /// Adds an <see cref="SubscriptionSettings"/> object to the collection.
        /// </summary>
        /// <param name="subscription"><see cref="SubscriptionSettings"/> to add to collection.</param>
        public void Add(SubscriptionSettings subscription)
        {
            // Unlike the feed collection, no duplicate check is made here; callers such as
            // UpdateSubscriptionSection remove an entry with the same Url before adding.
            BaseAdd(subscription);
        }

        /// <summary>
        /// Removes a subscription from the collection.
        /// </summary>
        /// <param name="subscription"><see cref="SubscriptionSettings"/> to remove from collection.</param>
        public void Remove(SubscriptionSettings subscription)
        {
            // A null argument or a Url not in the collection is ignored; otherwise the entry is
            // removed by its Url key, which may be a different instance from the one passed in.
            if ((subscription != null) && (BaseIndexOf(subscription) >= 0))
                BaseRemove(subscription.Url);
        }

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </summary>
        /// <returns>
        /// A newly created <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the base class to create an empty subscription before filling it from
            // configuration XML.
            return new SubscriptionSettings();
        }

        /// <summary>
        /// Gets the index of a <see cref="SubscriptionSettings"/> object within the collection.
        /// </summary>
        /// <param name="settings"><see cref="SubscriptionSettings"/> to locate index of.</param>
        /// <returns>Index of <see cref="SubscriptionSettings"/>.</returns>
        public int IndexOf(SubscriptionSettings settings)
        {
            // Matches by Url, so an edited copy of a stored subscription still finds the stored
            // entry's position; gives -1 when absent.
            return BaseIndexOf(settings);
        }

        /// <summary>
        /// Adds an <see cref="SubscriptionSettings"/> object to the collection at the specified index.
        /// </summary>
        /// <param name="index">Index to add <see cref="SubscriptionSettings"/> to.</param>
        /// <param name="element"><see cref="SubscriptionSettings"/> to add to the collection.</param>
        protected override void BaseAdd(int index, ConfigurationElement element)
        {
            // An index of -1 appends without throwing on an existing key; any other index inserts
            // at that position, and the int indexer's setter comes through here.
            if (index == -1)
                BaseAdd(element, false);
            else
                base.BaseAdd(index, element);
        }

        /// <summary>
        /// When overridden in a derived class, gets the element key for a specified configuration element when overridden in a derived class.
        /// </summary>
        /// <param name="element">The <see cref="T:System.Configuration.ConfigurationElement"></see> to return the key for.</param>
        /// <returns>An <see cref="T:System.Object"></see> that acts as the key for the specified <see cref="T:System.Configuration.ConfigurationElement"></see>.</returns>
        protected override object GetElementKey(ConfigurationElement element)
        {
            // The key is the Url string: two entries both with Url "u1" but different titles share
            // one key.
            return ((SubscriptionSettings)element).Url;
        }

        /// <summary>
        /// Returns a specific <see cref="SubscriptionSettings"/> by url.
        /// </summary>
        /// <param name="url">Url of <see cref="SubscriptionSettings"/> to return.</param>
        /// <returns>Requested <see cref="SubscriptionSettings"/>.</returns>
        new public SubscriptionSettings this[string url]
        {
            get
            {
                // Gives null when no entry has that Url; RemoveSubscription(string) in FeedUtility
                // relies on this to skip unknown urls.
                return (SubscriptionSettings)BaseGet(url);
            }
        }

        /// <summary>
        /// Returns a <see cref="SubscriptionSettings"/> by index.
        /// </summary>
        /// <param name="index">Index of <see cref="SubscriptionSettings"/> to return.</param>
        /// <returns>Requested <see cref="SubscriptionSettings"/>.</returns>
        new public SubscriptionSettings this[int index]
        {
            get
            {
                return (SubscriptionSettings)BaseGet(index);
            }
            set
            {
                // Replacing at an index first removes whatever is there, then inserts the new
                // value at the same position through the BaseAdd override.
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);

                BaseAdd(index, value);
            }
        }

        /// <summary>
        /// Gets the <see cref="T:System.Configuration.ConfigurationPropertyCollection"></see> of this <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Configuration.ConfigurationPropertyCollection"></see> of <see cref="T:System.Configuration.ConfigurationProperty"></see> objects.
        /// </returns>
        protected override ConfigurationPropertyCollection Properties
        {
            get { return _properties; }
        }
    }
}
