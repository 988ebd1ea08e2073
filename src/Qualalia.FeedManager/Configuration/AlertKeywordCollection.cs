/*
 * Stores alert keywords as a configuration element collection keyed by each element's Keyword
 * text, so the configuration system can load and save them as child elements. The base class calls
 * CreateNewElement while reading and GetElementKey to index, find and remove entries; the public
 * Add, Remove, IndexOf and indexers are thin wrappers over its Base methods. Add skips a keyword
 * already found, and the int indexer replaces the element at a position in place.
 */
using System;
using System.Configuration;

namespace Qualalia.FeedManager.Configuration
{
    /// <summary>
    /// Contains a collection of <see cref="AlertKeyword"/> objects that
    /// can be used to create "alerts" on feeds.
    /// </summary>
    [ConfigurationCollection(typeof(AlertKeyword))]
    public class AlertKeywordCollection : ConfigurationElementCollection
    {
        /// <summary>
        /// Static, so every instance shares it; each constructor assigns a new empty collection,
        /// which Properties returns, so the collection element declares no attributes of its own.
        /// </summary>
        private static ConfigurationPropertyCollection _properties;

        /// <summary>
        /// Initializes a new instance of the <see cref="AlertKeywordCollection"/> class.
        /// </summary>
        public AlertKeywordCollection()
        {
            _properties = new ConfigurationPropertyCollection();
        }

        /// <summary>
        /// Adds an <see cref="AlertKeyword"/> object to the collection.
        /// </summary>
        /// <param name="keyword"><see cref="AlertKeyword"/> to add to collection.</param>
        public void Add(AlertKeyword keyword)
        {
            // Adds only when BaseIndexOf finds no match, so a keyword already in the collection is
            // not added twice.
            if (BaseIndexOf(keyword) == -1)
                BaseAdd(keyword);
        }

        /// <summary>
        /// Removes a <see cref="AlertKeyword"/> object from the collection.
        /// </summary>
        /// <param name="alertKeyword"><see cref="AlertKeyword"/> to remove from collection.</param>
        public void Remove(AlertKeyword alertKeyword)
        {
            if (BaseIndexOf(alertKeyword) >= 0)
                BaseRemove(alertKeyword.Keyword);
        }

        /// <summary>
        /// Clears out the collection.
        /// </summary>
        public void Clear()
        {
            BaseClear();
        }

        /// <summary>
        /// When overridden in a derived class, creates a new <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </summary>
        /// <returns>
        /// A newly created <see cref="T:System.Configuration.ConfigurationElement"></see>.
        /// </returns>
        protected override ConfigurationElement CreateNewElement()
        {
            // Called by the base class for each keyword element read from configuration.
            return new AlertKeyword();
        }

        /// <summary>
        /// Gets the index of a specific <see cref="AlertKeyword"/>.
        /// </summary>
        /// <param name="keyword"><see cref="AlertKeyword"/> to locate index of.</param>
        /// <returns>Index of <see cref="AlertKeyword"/>.</returns>
        public int IndexOf(AlertKeyword keyword)
        {
            return BaseIndexOf(keyword);
        }

        /// <summary>
        /// Adds a <see cref="AlertKeyword"/> to the collection at the specified index.
        /// </summary>
        /// <param name="index">Index to add <see cref="AlertKeyword"/> at.</param>
        /// <param name="element"><see cref="AlertKeyword"/> to add.</param>
        protected override void BaseAdd(int index, ConfigurationElement element)
        {
            // An index of -1 appends through BaseAdd with throwIfExists false, so an existing key
            // does not throw; any other index inserts at that position.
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
            // Two elements with the same Keyword text share one key, so the string indexer and
            // Remove treat them as one entry.
            return ((AlertKeyword)element).Keyword;
        }

        /// <summary>
        /// Returns a specific <see cref="AlertKeyword"/> by keyword.
        /// </summary>
        /// <param name="keyword">Keyword of <see cref="AlertKeyword"/> to return.</param>
        /// <returns>Requested <see cref="AlertKeyword"/>.</returns>
        new public AlertKeyword this[string keyword]
        {
            get
            {
                // Gives null when no element has that keyword.
                return (AlertKeyword)BaseGet(keyword);
            }
        }

        /// <summary>
        /// Returns a specific <see cref="AlertKeyword"/> by index.
        /// </summary>
        /// <param name="index">Index of <see cref="AlertKeyword"/> to return.</param>
        /// <returns>Requested <see cref="AlertKeyword"/>.</returns>
        new public AlertKeyword this[int index]
        {
            get
            {
                return (AlertKeyword)BaseGet(index);
            }
            set
            {
                // Removes the element at that index first, then the BaseAdd override inserts value
                // there; e.g. setting [1] in a b c to x gives a x c.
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
