/*
 * Keeps an ordered, keyed list of FeedSettings items inside a configuration section, where each
 * item's key is its Url joined directly to its Title. Add, Remove, IndexOf and both indexers all
 * go through the base class's keyed storage, so two items whose combined Url and Title strings
 * match count as the same item. The collection declares no configuration properties of its own,
 * and the base class builds items read from configuration through CreateNewElement.
 */
using System;
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
    /// <summary>
    /// Holds a collection of <see cref="FeedSettings"/>.
    /// </summary>
    [ConfigurationCollection(typeof(FeedSettings))]
    public class FeedSettingsCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Shared by every instance; each constructor call replaces it with a new empty collection,
        /// and Properties returns whatever was assigned last.
        /// </summary>
        private static ConfigurationPropertyCollection _properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedSettingsCollection"/> class.
        /// </summary>
        public FeedSettingsCollection()
        {
            _properties = new ConfigurationPropertyCollection();
        }

        /// <summary>
        /// Adds a <see cref="FeedSettings"/> to a collection.
        /// </summary>
        /// <param name="feedSettings"><see cref="FeedSettings"/> to add to collection.</param>
        public void Add(FeedSettings feedSettings)
        {
            // Adding is skipped when an item with the same Url+Title key is already present, so
            // repeated adds leave one copy and raise no exception.
            if ( BaseIndexOf(feedSettings) == -1 )
                BaseAdd(feedSettings);
        }

        /// <summary>
        /// Removes a <see cref="FeedSettings"/> from a collection.
        /// </summary>
        /// <param name="feedSettings"><see cref="FeedSettings"/> to remove from collection.</param>
        public void Remove(FeedSettings feedSettings)
        {
            // Removal goes by key, rebuilt the same way GetElementKey builds it; an item that is
            // not in the collection is ignored.
            if (BaseIndexOf(feedSettings) >= 0)
                BaseRemove(feedSettings.Url + feedSettings.Title);
        }

        /// <summary>
        /// Clears out all <see cref="FeedSettings"/>.
        /// </summary>
        public void Clear()
        {
            // Each pass removes the item at position 0 by its key, which lowers Count by one,
            // until the list is empty; an empty collection skips the loop entirely.
            while (Count>0)
                Remove(this[0]);
        }

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </summary>
        /// <returns>
        /// A newly created <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the base class to create an empty item before filling it from
            // configuration XML.
            return new FeedSettings();
        }

        /// <summary>
        /// Returns index of a <see cref="FeedSettings"/>.
        /// </summary>
        /// <param name="settings"><see cref="FeedSettings"/> to retrieve index.</param>
        /// <returns>Index of <see cref="FeedSettings"/>.</returns>
        public int IndexOf(FeedSettings settings)
        {
            // Matches by the Url+Title key and gives -1 when no stored item has that key.
            return BaseIndexOf(settings);
        }

        /// <summary>
        /// Adds a <see cref="FeedSettings"/> to a collection at a specific index.
        /// </summary>
        /// <param name="index">Index to add <see cref="FeedSettings"/> at.</param>
        /// <param name="element"><see cref="FeedSettings"/> to add to collection.</param>
        protected override void BaseAdd(int index, ConfigurationElement element)
        {
            // An index of -1 means append, and passing false lets the base class accept an element
            // whose key already exists without throwing. Any other index inserts at that position;
            // the int indexer's setter comes through here.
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
            FeedSettings settings = (FeedSettings)element;
            // Example: Url "u1" and Title "News" give the key "u1News"; there is no separator
            // between the two parts.
            return settings.Url + settings.Title;
        }

        /// <summary>
        /// Gets a specific <see cref="FeedSettings"/> by its key.
        /// </summary>
        /// <param name="name">Key of <see cref="FeedSettings"/>.</param>
        /// <returns>Requested <see cref="FeedSettings"/>.</returns>
        new public FeedSettings this[string name]
        {
            get
            {
                // Looks up by the combined Url+Title key, not by title alone; the base lookup
                // gives null when the key is absent.
                return (FeedSettings)BaseGet(name);
            }
        }

        /// <summary>
        /// Gets a <see cref="FeedSettings"/> by index.
        /// </summary>
        /// <param name="index">Index of <see cref="FeedSettings"/>.</param>
        /// <returns>Requested <see cref="FeedSettings"/>.</returns>
        new public FeedSettings this[int index]
        {
            get
            {
                return (FeedSettings)BaseGet(index);
            }
            set
            {
                // Replacing at an index first removes the current item there, then inserts the new
                // one at the same position through the BaseAdd override.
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
