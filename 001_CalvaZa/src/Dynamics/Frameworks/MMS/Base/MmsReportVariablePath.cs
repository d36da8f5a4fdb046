namespace Dynamics.Frameworks.MMS.Base
{
    /// <summary>
    /// The path of a variable read from an MMS report, kept as the text it was made from.
    /// </summary>
    public class MmsReportVariablePath
    {
        private readonly string _Path;

        public MmsReportVariablePath(string path) => _Path = path;

        public override string ToString() => _Path;
    }
}
