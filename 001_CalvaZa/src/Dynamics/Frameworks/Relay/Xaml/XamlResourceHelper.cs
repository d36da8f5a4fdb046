/*
 * Looks up a resource key through each open WPF window in turn and returns the first non-null
 * match. On a miss or with no Application, TryGetResource returns an empty string and
 * TryGetResourceObject returns null.
 */
using System.Windows;
using System.Linq;
namespace Dynamics.Frameworks.Relay.Xaml
{
    public static class XamlResourceHelper
    {
        public static object TryGetResource(string resourceName)
        {            
            if (Application.Current == null)
            {
                return "";
            }
            // With no windows open nothing is searched, even when the key exists in application
            // resources.
            foreach (var window in Application.Current.Windows.OfType<Window>())
            {
                var resource = window.TryFindResource(resourceName);
                if (resource != null)
                {
                    return resource;
                }
            }
            return "";
        }
        public static object TryGetResourceObject(string resourceName)
        {
            if (Application.Current == null)
            {
                return null;
            }
            foreach (var window in Application.Current.Windows.OfType<Window>())
            {
                var resource = window.TryFindResource(resourceName);
                if (resource != null)
                {
                    return resource;
                }
            }
            return null;
        }
    }
}
