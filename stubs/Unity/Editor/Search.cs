// A plain stand-in for the Unity host: the search service, over the open scene's objects by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace UnityEditor.Search
{
    [Flags]
    public enum SearchFlags
    {
        None = 0,
        Synchronous = 1 << 8
    }

    public class SearchContext : IDisposable
    {
        internal readonly string searchText;

        internal SearchContext(string searchText)
        {
            this.searchText = searchText ?? string.Empty;
        }

        public void Dispose()
        {
        }
    }

    public class SearchItem
    {
        private readonly UnityEngine.Object _target;

        internal SearchItem(UnityEngine.Object target)
        {
            _target = target;
            id = target.GetInstanceID().ToString(CultureInfo.InvariantCulture);
        }

        public string id { get; }

        public T ToObject<T>() where T : UnityEngine.Object
        {
            return _target as T;
        }
    }

    public static class SearchService
    {
        public static SearchContext CreateContext(string searchText, SearchFlags flags = SearchFlags.None)
        {
            return new SearchContext(searchText);
        }

        /// <summary>
        /// The open scene's objects whose names hold every word of the query; a provider filter
        /// such as "h:" (a word ending in ':') only chooses where to search.
        /// </summary>
        public static List<SearchItem> GetItems(SearchContext context, SearchFlags options = SearchFlags.None)
        {
            string[] words = context.searchText.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(w => w.EndsWith(":") ? string.Empty : w.Substring(w.IndexOf(':') + 1))
                .Where(w => w.Length > 0)
                .ToArray();
            var items = new List<SearchItem>();
            foreach (GameObject root in UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    if (words.All(w => t.gameObject.name.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0))
                        items.Add(new SearchItem(t.gameObject));
                }
            }
            return items;
        }
    }
}
