/*
 * Builds search page URLs by joining the configured site root, a fixed path segment and the search
 * term, which is not escaped.
 */
using System;

namespace DeliciousAPI
{
    public static class Search
    {
        private const string _Tag_Search = "tag/";
        private const string _Popular_Search = "popular/";

        public static string SearchTagUrl(string searchTerm)
        {
            // For the term cats, this returns the root followed by tag/cats.
            return String.Format("{0}{1}{2}",DeliciousRoot, _Tag_Search, searchTerm);            
        }

        public static string SearchPopularUrl(string searchTerm)
        {
            return String.Format("{0}{1}{2}", DeliciousRoot, _Popular_Search, searchTerm);
        }

        /// <summary>
        /// Read from settings when the type is first used; because it is public and writable,
        /// changing it redirects both builders.
        /// </summary>
        public static string DeliciousRoot = new Properties.Settings().DeliciousRoot;
    }
}
