using System.Reflection;

namespace DranoVan.Windows
{
    /// <summary>
    /// Описывает параметры основного окна блока ретом
    /// </summary>
    public interface IMainWindow
    {
        /// <summary>
        /// Read-only; each implementation decides which assembly it reports.
        /// </summary>
        Assembly Assembly { get; }
    }
}
