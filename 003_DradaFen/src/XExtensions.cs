/*
 * Builds an XPath-like location for an element relative to its document root. Each step after the
 * root carries a 1-based position among same-named siblings, which IndexPosition supplies.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace DradaFen
{
    public static class XExtensions
    {
        public static string GetXPathFromRoot(this XElement element)
        {
            if (element is null)
                return string.Empty;

            Func<XElement, string> relativeXPath = e =>
            {
                int index = IndexPosition(e);
                string name = e.Name.LocalName;

                return (index == -1)
                    ? "/" + name
                    : string.Format("/{0}[{1}]", name, index.ToString());
            };

            // Ancestors come nearest first, so reversing puts the root step first.
            var path = element.Ancestors().Select(e => relativeXPath(e))
                                          .Reverse()
                                          .ToArray();

            if (path.Length != 0)
            {
                // The root step becomes ".", so the second b under a under the root yields
                // "./a[1]/b[2]". A root element has no ancestors and yields just "/root".
                path[0] = ".";
            }

            return string.Concat(path) + relativeXPath(element);
        }

        public static int IndexPosition(this XElement element)
        {
            if (element is null)
                return -1;

            if (element.Parent is null)
                return -1;

            int i = 1; // Indexes for_XPath at 1.

            // Only siblings with the same name are counted, which matches the XPath name[n]
            // predicate.
            foreach (XElement sibling in element.Parent.Elements(element.Name))
            {
                if (sibling == element)
                    return i;

                i++;
            }

            return -1;
        }
    }
}
