using DranoVan.Windows.Base;

namespace DranoVan.StatusBar.ViewModel
{
    /// <summary>
    /// Модель представления панели статуса: имя файла архива и признак выполнения испытаний,
    /// которые RetStatusBar передаёт модели своего первого элемента.
    /// </summary>
    public class RetStatusBarViewModel : ViewModelBase
    {
        private string _archiveFileName;
        private bool? _isRunning;

        public string ArchiveFileName
        {
            get { return _archiveFileName; }
            set
            {
                if (_archiveFileName != value)
                {
                    _archiveFileName = value;
                    RaisePropertyChanged(nameof(ArchiveFileName));
                }
            }
        }

        public bool? IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    RaisePropertyChanged(nameof(IsRunning));
                }
            }
        }
    }
}
