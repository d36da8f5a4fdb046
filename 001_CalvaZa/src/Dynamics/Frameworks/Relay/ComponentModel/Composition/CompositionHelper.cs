using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Dynamics.Frameworks.Relay.ComponentModel.Composition
{
    /// <summary>
    /// Finds the MEF exports of plug-in files without composing them, so that a caller can pick a
    /// type by its contract and create it itself.
    /// </summary>
    public static class CompositionHelper
    {
        /// <summary>
        /// Every type of the given files in the directory, paired with each of its Export
        /// attributes. A file that is missing or not an assembly throws.
        /// </summary>
        public static IEnumerable<KeyValuePair<Type, ExportAttribute>> GetExportedTypes(string directory, params string[] fileNames)
        {
            var result = new List<KeyValuePair<Type, ExportAttribute>>();
            foreach (string fileName in fileNames)
            {
                Assembly assembly = Assembly.LoadFrom(Path.Combine(directory, fileName));
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Types whose dependencies are missing are left out; the others still count.
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type type in types)
                {
                    foreach (ExportAttribute export in type.GetCustomAttributes(typeof(ExportAttribute), false))
                        result.Add(new KeyValuePair<Type, ExportAttribute>(type, export));
                }
            }
            return result;
        }
    }
}
