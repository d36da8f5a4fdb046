/*
 * View model for device info that keeps an MMS report configuration in step with the shown model:
 * each assignment to InfoModel builds a new MmsReportRetomViewModel from this object and the
 * model.
 */
using Microsoft.Win32;
using RetDriver.Info.Base;
using RetDriver.Info.ViewModel;
using DranoVan.RetomConfig.Resources;
using DranoVan.RetomConfig.View.MmsReportDialog;
using DranoVan.RetomConfig.ViewModel.MmsReportDialogs;
using DranoVan.Windows.Base;
using System.Windows;

using RetDriver.Info.Mms;

namespace DranoVan.RetomConfig.ViewModel
    {
    public class IEC61850InfoViewModel: InfoModelViewModel
        {
        public override IInfo InfoModel
            {
            get { return base.InfoModel; }
            set { base.InfoModel = value; UpdateRetomMmsReportConfig(); }
            }



        MmsReportRetomViewModel _retomMmsReportConfig;
        public MmsReportRetomViewModel RetomMmsReportConfig
            {
            get
                {
                return _retomMmsReportConfig;
                }
            private set
                {
                if(_retomMmsReportConfig != value)
                    {
                    _retomMmsReportConfig = value;
                    RaisePropertyChanged("RetomMmsReportConfig");
                    }
                }
            }



        void UpdateRetomMmsReportConfig()
            {
            // The model is passed as InfoBase, so a model of another type arrives as null. A new
            // instance always differs from the old one, so every InfoModel assignment raises
            // RetomMmsReportConfig.
            RetomMmsReportConfig = new MmsReportRetomViewModel(this, InfoModel as RetDriver.Info.Base.InfoBase);
            }

        }
    }
