namespace Dynamics.Frameworks.MMS
{
    /// <summary>
    /// Text helpers for MMS host strings and object references.
    /// </summary>
    public static class MmsHelper
    {
        /// <summary>
        /// Splits "host:port" into the host, which is returned, and the port, which replaces the
        /// given one. A host without a port (or with more than one ':', as an IPv6 address) is
        /// returned as it is and the port is left unchanged.
        /// </summary>
        public static string ParseHostString(string host, ref int port)
        {
            if (string.IsNullOrEmpty(host))
                return host;
            host = host.Trim();
            int colon = host.LastIndexOf(':');
            if (colon > 0 && colon == host.IndexOf(':') && int.TryParse(host.Substring(colon + 1), out int parsedPort))
            {
                port = parsedPort;
                return host.Substring(0, colon);
            }
            return host;
        }

        /// <summary>
        /// Gives the logical device (IED name and LD instance) of a reference such as
        /// "IED1LD0/LLN0.urcbA": the text before '/'. A reference without one gives null when
        /// ignoreErrors is set, otherwise it throws.
        /// </summary>
        public static string GetIEDLD(string reference, bool ignoreErrors)
        {
            int slash = string.IsNullOrEmpty(reference) ? -1 : reference.IndexOf('/');
            if (slash > 0)
                return reference.Substring(0, slash);
            if (ignoreErrors)
                return null;
            throw new System.ArgumentException("No logical device in the reference: " + reference, nameof(reference));
        }
    }
}
