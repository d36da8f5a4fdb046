using System.Text.RegularExpressions;

namespace Dynamics.Frameworks.MMS
{
    /// <summary>
    /// Functional constraint suffixes of references: "LD0/LLN0.Mod.stVal[ST]".
    /// </summary>
    public static class MmsFCHelper
    {
        private static readonly Regex Bracketed = new Regex(@"\[[^\]]*\]");

        /// <summary>
        /// The reference without its bracketed parts: "stVal[ST]" gives "stVal".
        /// </summary>
        public static string GetName(string reference) => Bracketed.Replace(reference, string.Empty);

        /// <summary>
        /// The text in the last brackets, or "" when there are none: "stVal[ST]" gives "ST".
        /// </summary>
        public static string GetFC(string reference)
        {
            var matches = Bracketed.Matches(reference);
            if (matches.Count == 0)
                return string.Empty;
            var last = matches[matches.Count - 1].Value;
            return last.Substring(1, last.Length - 2);
        }

        /// <summary>
        /// Appends the constraint in brackets; an empty one leaves the reference as it is.
        /// </summary>
        public static string Concat(string reference, string functionalConstraint) =>
            string.IsNullOrEmpty(functionalConstraint) ? reference : reference + "[" + functionalConstraint + "]";
    }
}
