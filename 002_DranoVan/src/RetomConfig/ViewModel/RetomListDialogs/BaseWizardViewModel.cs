using System;
using System.Collections.Generic;
using System.Linq;
using DranoVan.RetomConfig.View.RetomListDialogs;
using DranoVan.Windows.Base;
using RetDriver.Info;
using RetDriver.Info.Base;
using RetDriver.Info.Extensions;

namespace DranoVan.RetomConfig.ViewModel.RetomListDialogs
{
    /// <summary>
    /// What a device wizard works on: the device it was opened for, the configuration it changes
    /// and the device chosen on its pages, which Apply puts into the configuration.
    /// </summary>
    public class BaseWizardViewModel : ViewModelBase
    {
        /// <summary>
        /// Device series offered when a device is added by hand; the serial number then gives the
        /// model within the series.
        /// </summary>
        public enum RetomSeriesEnum
        {
            Retom51,
            Retom61,
            Retom71
        }

        private Retom _selectedDevice;

        public BaseWizardViewModel(WizardTypeEnum wizardType, Retom retom, IInfo retomInfo, bool setNewRetomDefaultSettings)
        {
            WizardType = wizardType;
            Retom = retom;
            RetomInfo = retomInfo;
            SetNewRetomDefaultSettings = setNewRetomDefaultSettings;
        }

        public WizardTypeEnum WizardType { get; }
        /// <summary>The device the wizard was opened for (replaced, readdressed or bound).</summary>
        public Retom Retom { get; }
        public IInfo RetomInfo { get; }
        public bool SetNewRetomDefaultSettings { get; }
        /// <summary>Devices that are already working; a new device must not be one of them.</summary>
        public IEnumerable<Retom> WorkingRetoms { get; set; }

        public Retom SelectedDevice
        {
            get { return _selectedDevice; }
            set
            {
                if (_selectedDevice != value)
                {
                    _selectedDevice = value;
                    RaisePropertyChanged("SelectedDevice");
                }
            }
        }

        /// <summary>
        /// True when the chosen device (same type and serial number) already works.
        /// </summary>
        public bool IsSelectedDeviceWorking
        {
            get
            {
                var working = WorkingRetoms ?? RetomInfo?.WorkingRetoms ?? Enumerable.Empty<Retom>();
                return SelectedDevice != null && working.Any(x => x != Retom && x.Type == SelectedDevice.Type && x.RetomSN == SelectedDevice.RetomSN);
            }
        }

        /// <summary>
        /// Puts the chosen device into the configuration: a new device is added; a replacing one
        /// takes the replaced device's place and, when it is of the same type and no default
        /// settings are asked for, its place in every virtual channel. Otherwise the device gets
        /// the default virtual channels.
        /// </summary>
        public void Apply()
        {
            var device = SelectedDevice;
            if (device == null || RetomInfo == null)
                return;
            int index = Retom == null ? -1 : RetomInfo.WorkingRetoms.IndexOf(Retom);
            if (WizardType != WizardTypeEnum.ReplaceRetom || index < 0)
            {
                RetomInfo.WorkingRetoms.Add(device);
                if (SetNewRetomDefaultSettings)
                    device.ResetVirtualConfigurationToDefault(RetomInfo);
                return;
            }

            if (SetNewRetomDefaultSettings || device.Type != Retom.Type)
            {
                RetomInfo.VirtualAnalogOutputChanels.DeleteRetomChanels(Retom.RetomAnalogOutputChanels, SourceTypeEnum.Command, true);
                RetomInfo.VirtualAnalogInputChanels.DeleteRetomChanels(Retom.RetomAnalogInputChanels, true);
                RetomInfo.VirtualDigitalInputs.DeleteRetomChanels(Retom.RetomDigitalInputs, true);
                RetomInfo.VirtualDigitalOutputs.DeleteRetomChanels(Retom.RetomDigitalOutputs, true);
                RetomInfo.WorkingRetoms[index] = device;
                device.ResetVirtualConfigurationToDefault(RetomInfo);
            }
            else
            {
                device.CurrentOutputsGrouping = Retom.CurrentOutputsGrouping;
                device.VoltageOutputsGrouping = Retom.VoltageOutputsGrouping;
                Move<AnalogOutputInfo, IAnalogInfo>(Retom.RetomAnalogOutputChanels, device.RetomAnalogOutputChanels, x => x.Parent);
                Move<AnalogInputInfo, IAnalogInfo>(Retom.RetomAnalogInputChanels, device.RetomAnalogInputChanels, x => x.Parent);
                Move<DigitalInputInfo, DigitalInputInfo>(Retom.RetomDigitalInputs, device.RetomDigitalInputs, x => x.Parent);
                Move<DigitalOutputInfo, DigitalOutputInfo>(Retom.RetomDigitalOutputs, device.RetomDigitalOutputs, x => x.Parent);
                RetomInfo.WorkingRetoms[index] = device;
            }
        }

        /// <summary>
        /// Each channel of the new device takes the place of the old device's channel with the
        /// same position in its virtual channel.
        /// </summary>
        private static void Move<T, TItem>(IList<T> from, IList<T> to, Func<T, IList<TItem>> parent) where T : TItem
        {
            for (int i = 0; i < from.Count && i < to.Count; i++)
            {
                var group = parent(from[i]);
                if (group == null)
                    continue;
                int at = group.IndexOf(from[i]);
                group.RemoveAt(at);
                group.Insert(at, to[i]);
            }
        }
    }
}
