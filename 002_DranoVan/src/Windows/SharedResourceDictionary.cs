using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;

namespace DranoVan.Windows
{
    /// <summary>
    /// ResourceDictionary that loads each source only once per application: the first dictionary
    /// with a given Source loads it, later ones merge that same loaded dictionary.
    /// </summary>
    public class SharedResourceDictionary : ResourceDictionary
    {
        private static readonly Dictionary<Uri, ResourceDictionary> _sharedDictionaries = new Dictionary<Uri, ResourceDictionary>();
        private static readonly object _lock = new object();

        private Uri _source;
        private ResourceDictionary _merged;

        public new Uri Source
        {
            get => _source;
            set
            {
                Uri key = value;
                // A relative source in XAML is taken relative to the file that names it.
                Uri baseUri = ((IUriContext)this).BaseUri;
                if (key != null && !key.IsAbsoluteUri && baseUri != null && baseUri.IsAbsoluteUri)
                    key = new Uri(baseUri, key);

                ResourceDictionary shared = null;
                if (key != null)
                {
                    lock (_lock)
                    {
                        if (!_sharedDictionaries.TryGetValue(key, out shared))
                        {
                            // Loading throws (IOException) when the source does not exist; nothing
                            // is cached then.
                            shared = new ResourceDictionary { Source = key };
                            _sharedDictionaries.Add(key, shared);
                        }
                    }
                }

                if (_merged != null)
                    MergedDictionaries.Remove(_merged);
                _merged = shared;
                if (shared != null)
                    MergedDictionaries.Add(shared);
                _source = value;
            }
        }
    }
}
