/*
 * Opens the editor for one MMS report record and closes the window when its view model raises
 * Closed.
 */
using RetDriver.Info.Mms;
using DranoVan.RetomConfig.ViewModel;
using DranoVan.RetomConfig.ViewModel.MmsReportDialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace DranoVan.RetomConfig.View.MmsReportDialog
    {
    /// <summary>
    /// Interaction logic for MmsReportRecordEditorWindow.xaml
    /// </summary>
    public partial class MmsReportRecordEditorWindow: Window
        {
        public MmsReportRecordEditorWindow(MmsReportManager manager, MmsReportVariablePathManagerRecord record)
            {
            ViewModel = new MmsReportRecordEditorViewModel(manager, record);
            ViewModel.Closed += ViewModel_Closed;
            // The data context is set before InitializeComponent so that bindings created while
            // the XAML loads already find the view model.
            DataContext = ViewModel;

            InitializeComponent();
            }

        private void ViewModel_Closed(object sender, EventArgs e)
            {
            this.Close();
            }

        public MmsReportRecordEditorViewModel ViewModel { get; private set; }
        }
    }
