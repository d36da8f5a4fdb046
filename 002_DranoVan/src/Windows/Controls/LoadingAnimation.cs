using System.Windows.Controls;

namespace DranoVan.Windows.Controls
{
    /// <summary>
    /// Shows that something is being waited for: a progress bar that runs without an end.
    /// </summary>
    public class LoadingAnimation : ProgressBar
    {
        public LoadingAnimation()
        {
            IsIndeterminate = true;
            Height = 16;
        }
    }
}
