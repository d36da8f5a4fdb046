/*
 * Backs the wizard page where a device is added by hand. It holds one Retom record, which starts
 * from the default type with the smallest valid serial number, and exposes the record's series,
 * model, serial number and network address as bindable properties. Series and serial number
 * together decide the model through SetRetomType, so changing either one rewrites the type and
 * raises RetomType. When the page raises Leave, the record is handed to the page's SelectedDevice.
 * That only works once Parent has been assigned, because the Parent setter is what subscribes the
 * Leave handler.
 */
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.RetomConfig.ViewModel.RetomListDialogs;
using System;
using System.Windows;
using System.Windows.Controls;

using Dbg = System.Diagnostics;

namespace DranoVan.RetomConfig.View.RetomListDialogs.Pages
{
    public class AddRetomManualWizardPageVM : Windows.Base.ViewModelBase
    {
        /// <summary>
        /// Backing field for IsEnabledEditRetom, hidden from the debugger's variable views.
        /// </summary>
        [Dbg::DebuggerBrowsable(Dbg::DebuggerBrowsableState.Never)]
        private bool _isEnabledEditRetom;

        /// <summary>
        /// Stays non-null after construction unless SelectedRetom is set to null; the properties
        /// below return fallback values in that case.
        /// </summary>
        private Retom _selectedRetom = null;

        public AddRetomManualWizardPageVM() : base()
        {
            // The record is built from the default type first, so that GetMinValidSN answers for
            // that type.
            _selectedRetom =  new Retom(Info.DefaultRetom);
            _selectedRetom.RetomSN = _selectedRetom.GetMinValidSN();
        }

        /// <summary>
        /// Picks the model inside a series from serial-number bands. For example, series Retom51
        /// with serial 3500 fails the first test (below 3000) and passes the second (below 4000),
        /// which gives Retom52. Series Retom61 with serial 2500 gives Retom62. Series values not
        /// listed here leave the type unchanged.
        /// </summary>
        private void SetRetomType(BaseWizardViewModel.RetomSeriesEnum series)
        {
            if (SelectedRetom == null)
                return;

            switch (series)
            {
                case BaseWizardViewModel.RetomSeriesEnum.Retom51:
                    if (SelectedRetom.RetomSN < 3000)
                        SelectedRetom.Type = RetomTypeEnum.Retom51;
                    else if (SelectedRetom.RetomSN < 4000)
                        SelectedRetom.Type = RetomTypeEnum.Retom52;
                    else
                        SelectedRetom.Type = RetomTypeEnum.Retom54;
                    break;

                case BaseWizardViewModel.RetomSeriesEnum.Retom61:
                    if (SelectedRetom.RetomSN < 2000)
                        SelectedRetom.Type = RetomTypeEnum.Retom61;
                    else
                        SelectedRetom.Type = RetomTypeEnum.Retom62;
                    break;

                case BaseWizardViewModel.RetomSeriesEnum.Retom71:
                    SelectedRetom.Type = RetomTypeEnum.Retom71;
                    break;
            }
        }

        /// <summary>
        /// Hands the edited record to the page when the wizard leaves it, so the page's
        /// SelectedDevice becomes the same object this view model edits.
        /// </summary>
        private void WizzardPage_Leave(object sender, RoutedEventArgs e)
        {
            if(Parent != null)
                Parent.SelectedDevice = SelectedRetom;
        }

        public new AddRetomManualWizardPage Parent
        {
            get
            {
                return (AddRetomManualWizardPage)base.Parent;
            }
            set
            {
                // The inequality guard keeps a repeated assignment of the same page from
                // subscribing the Leave handler twice.
                if (Parent != value)
                {
                    base.Parent = value;
                    value.Leave += WizzardPage_Leave;
                    RaisePropertyChanged("Parent");
                }
            }
        }

        public RetomTypeEnum RetomType
        {
            get
            {
                if (SelectedRetom == null)
                    return Info.DefaultRetom;

                return SelectedRetom.Type;
            }
            set
            {
                if (RetomType != value)
                {
                    if (SelectedRetom == null)
                        return;

                    SelectedRetom.Type = value;
                    RaisePropertyChanged("RetomType");

                    // The new type may not accept the current serial number. In that case the
                    // number moves to the type's minimum through the RetomSN setter, which also
                    // reapplies the series rules and pushes the number to the page's device.
                    if (!SelectedRetom.IsValidSN(SelectedRetom.RetomSN))
                        RetomSN = SelectedRetom.GetMinValidSN();

                    RaisePropertyChanged(() => SelectedRetom);
                }
            }
        }

        public Retom SelectedRetom
        {
            get
            {
                return _selectedRetom;
            }
            set
            {
                if (_selectedRetom != value)
                {
                    _selectedRetom = value;
                    RaisePropertyChanged("SelectedRetom");

                    RaisePropertyChanged(() => RetomSeries);
                    RaisePropertyChanged(() => RetomType);
                    RaisePropertyChanged(() => RetomSN);
                }
            }
        }

        /// <summary>
        /// Reads -1 when there is no record.
        /// </summary>
        public int RetomSN
        {
            get
            {
                if (SelectedRetom == null)
                    return -1;
                return SelectedRetom.RetomSN;
            }
            set
            {
                if (RetomSN != value)
                {
                    SelectedRetom.RetomSN = value;
                    // Within the series the serial number gives the model.
                    SetRetomType(RetomSeries);
                    // Keeps the serial of the page's device in step when the page already holds a
                    // device, which need not be the same object as SelectedRetom.
                    if (Parent != null && Parent.SelectedDevice != null)
                        Parent.SelectedDevice.RetomSN = SelectedRetom.RetomSN;

                    RaisePropertyChanged("RetomSN");
                    RaisePropertyChanged(() => RetomType);
                }
            }
        }

        /// <summary>
        /// Derived from the device type rather than stored. No record, or a type not listed here,
        /// reports Retom51.
        /// </summary>
        public BaseWizardViewModel.RetomSeriesEnum RetomSeries
        {
            get
            {
                if (SelectedRetom == null)
                    return BaseWizardViewModel.RetomSeriesEnum.Retom51;

                switch (SelectedRetom.Type)
                {
                    case RetomTypeEnum.Retom51:
                    case RetomTypeEnum.Retom52:
                    case RetomTypeEnum.Retom54:
                        return BaseWizardViewModel.RetomSeriesEnum.Retom51;
                    case RetomTypeEnum.Retom61:
                    case RetomTypeEnum.Retom62:
                        return BaseWizardViewModel.RetomSeriesEnum.Retom61;
                    case RetomTypeEnum.Retom71:
                        return BaseWizardViewModel.RetomSeriesEnum.Retom71;
                }

                return BaseWizardViewModel.RetomSeriesEnum.Retom51;
            }
            set
            {
                // The series is kept as the device's type: the chosen series and the serial
                // number give the model.
                if (RetomSeries != value)
                {
                    SetRetomType(value);
                    RaisePropertyChanged("RetomSeries");
                    RaisePropertyChanged(() => RetomType);
                }
            }
        }

        /// <summary>
        /// Address of the device added by hand, as text; text that is not an address is not
        /// taken.
        /// </summary>
        public string IPAddress
        {
            get
            {
                // Null when there is no record or the record has no address yet.
                return SelectedRetom?.Communication.NET_IPAddress?.ToString();
            }
            set
            {
                System.Net.IPAddress address;
                // Text that fails to parse, or an address equal to the current one, changes
                // nothing and raises no notification, so the bound field keeps the last accepted
                // address.
                if (SelectedRetom != null && System.Net.IPAddress.TryParse(value, out address) && !address.Equals(SelectedRetom.Communication.NET_IPAddress))
                {
                    SelectedRetom.Communication.NET_IPAddress = address;
                    RaisePropertyChanged("IPAddress");
                }
            }
        }

        /// <summary>
        /// Получить или задать, активность изменения параметров Retom, или любых параметров на основе типа Retom.
        /// </summary>
        public bool IsEnabledEditRetom
        {
            get { return _isEnabledEditRetom; }
            set
            {
                if (_isEnabledEditRetom != value)
                {
                    _isEnabledEditRetom = value;
                    RaisePropertyChanged("IsEnabledEditRetom");
                }
            }
        }
    }
}
