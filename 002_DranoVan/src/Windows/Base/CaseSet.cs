/*
 * Holds ICase items as a list and exposes one shared object, UndefinedObject, distinct from every
 * other instance.
 */
using System.Collections.Generic;

namespace DranoVan.Windows.Base
{
    public class CaseSet : List<ICase>
    {
        public static readonly object UndefinedObject = new object();
    }
}
