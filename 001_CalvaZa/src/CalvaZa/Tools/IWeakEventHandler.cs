namespace CalvaZa.Tools
{
    /// <summary>
    /// A subscription made by <see cref="WeakEventHandler"/>.
    /// </summary>
    public interface IWeakEventHandler
    {
        void Deregister();
    }
}
