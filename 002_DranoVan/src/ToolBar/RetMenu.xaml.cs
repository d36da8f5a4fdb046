using DranoVan.Tools;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.ToolBar
{
    /// <summary>
    /// Логика взаимодействия для RetMenu.xaml
    /// </summary>
    public partial class RetMenu : Menu
    {
        protected LocalizationClass _RetLocalization;
        protected StyleClass RetStyle;

        public RetMenu()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Метод, вызываемый при загрузке панели
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            // Builds a WPF pack path from the first two namespace parts. For example,
            // DranoVan.ToolBar gives "/DranoVan;component/ToolBar/Resources". A namespace
            // with fewer than two parts throws here.
            Type type = this.GetType();
            // Определение базового каталога с ресурсами
            string resourcesDirectory =
                            string
                            .Concat(
                                "/",
                                type.Namespace.Split('.')[0], //DranoVan
                                ";component/",
                                type.Namespace.Split('.')[1],  //ToolBar
                                "/Resources"
                            );

            _RetLocalization = new LocalizationClass(this.Resources);

            // Установка базового каталога языкового ресурса
            _RetLocalization.SetBaseResourcesDirectory(resourcesDirectory);

            RetStyle = new StyleClass(this.Resources);

            // Загрузка установленного языка
            _RetLocalization.LoadLanguage();

            // Called last so that Initialized handlers already see the loaded language.
            base.OnInitialized(e);
        }
    }
}
