namespace CalvaZa.Threading.PipePool
{
    /// <summary>
    /// One end of a pipe channel between two programs.
    /// </summary>
    public interface IPool
    {
        bool IsConnected { get; }

        bool IsClient { get; }
    }
}
