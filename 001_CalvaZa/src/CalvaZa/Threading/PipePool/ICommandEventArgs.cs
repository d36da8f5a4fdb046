using System.Xml.Linq;

namespace CalvaZa.Threading.PipePool
{
    /// <summary>
    /// A command, event or result that the pool received from its partner.
    /// </summary>
    public interface ICommandEventArgs
    {
        System.Enum Command { get; }

        XElement Query { get; }

        int Result { get; }

        bool IsPostAction { get; }

        bool IsCommandResive { get; }
    }
}
