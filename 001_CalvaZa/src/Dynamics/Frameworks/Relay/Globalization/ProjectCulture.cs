/*
 * Supplies the cultures for parsing and formatting: a fixed invariant culture for data, a display
 * variant of it, and a current culture taken from the localization language, which Evaluate can
 * override for the length of a callback.
 */
using System;
using System.Globalization;
using CalvaZa.Tools;

namespace Dynamics.Frameworks.Relay.Globalization
{
    public static class ProjectCulture
    {
        /// <summary>
        /// InvariantCulture is read-only, so a clone is changed; with the group separator emptied,
        /// "N" prints 1234.5 as 1234.50.
        /// </summary>
        private static CultureInfo GetInvariantCulture()
        {
            var culture = CultureInfo.InvariantCulture.Clone() as CultureInfo;
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = "";

            return culture;
        }
        private static CultureInfo GetInvariantViewCulture()
        {
            var culture = GetInvariantCulture().Clone() as CultureInfo;
            culture.NumberFormat.PositiveInfinitySymbol = "+∞";
            culture.NumberFormat.NegativeInfinitySymbol = "-∞";

            return culture;
        }

        private static readonly CultureInfo _Invariant = GetInvariantCulture();
        public static CultureInfo Invariant { get { return _Invariant; } }

        private static CultureInfo _InvariantView;
        public static CultureInfo InvariantView { get { return _InvariantView ?? (_InvariantView = GetInvariantViewCulture()); } }

        private static CultureInfo _Current;
        private static CultureInfo _Evaluated;
        /// <summary>
        /// An active Evaluate override wins. Otherwise an empty language falls back to the default
        /// thread culture, and a new CultureInfo is built only when the language name changes.
        /// </summary>
        public static CultureInfo Current { get {
            if (_Evaluated != null)
            {
                return _Evaluated;
            }
            var current = LocalizationClassBase.Language;
            if (string.IsNullOrEmpty(current))
            {
                return LocalizationClassBase.DefaultThreadCurrentCulture;
            }
            if (_Current == null || _Current.Name != current)
            {
                _Current = new CultureInfo(current);
            }
            return _Current; } }

        /// <summary>
        /// Restoring in finally lets nested calls unwind and survives exceptions; the override is
        /// static, so all threads see it while the action runs.
        /// </summary>
        public static void Evaluate(CultureInfo culture, Action action)
        {
            var tempEvaluated = _Evaluated;
            _Evaluated = culture;
            try
            {
                action();
            }
            finally
            {
                _Evaluated = tempEvaluated;
            }
        }
    }
}
