namespace DranoVan.Windows.Core
{
    /// <summary>
    /// Marks a window that may keep the focus while a TopWindowExtension holds its parent on top.
    /// </summary>
    public interface ITopWindowExtension
    {
    }
}
