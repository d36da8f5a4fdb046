/*
 * Event data for a command carries the command value, its XML query, a numeric result and a
 * post-action flag, and inherits Handled for stopping handler chains.
 */
using System.Xml.Linq;

namespace CalvaZa.Threading.PipePool
{
    public class CommandEventArgs : EventArgsHandled, ICommandEventArgs
    {
        public CommandEventArgs(System.Enum command, string result, XElement query, bool isPostAction = false)
        {
            Command = command;
            int parseResult = -1;
            // A result that does not parse as an int, such as null or "ok", leaves Result at 0;
            // "42" gives 42.
            if (int.TryParse(result, out parseResult))
                Result = parseResult;
            Query = query;
            IsPostAction = isPostAction;
        }

        public System.Enum Command { get; private set; }

        public XElement Query { get; private set; }

        public int Result { get; private set; }

        public bool IsPostAction { get; private set; }

        public bool IsCommandResive { get; private set; }
    }
}
