// Stand-in for the RetDriver device driver library of the Retom test devices: the channel
// classes. A device (Retom) owns its device channels; the Virtual* classes are the user's groups
// and channels, which hold device channels.
using RetDriver.Info.Base;

namespace RetDriver.Info
{
    public class AnalogOutputInfo : AnalogInfo
    {
        private SystemOscillator _systemOscillator;
        private AnalogChanelStatusEnum _chanelStatus = AnalogChanelStatusEnum.Normal;

        public AnalogOutputInfo() : base(new AnalogData()) { }

        protected AnalogOutputInfo(AnalogData magnitude) : base(magnitude) { }

        public SystemOscillator SystemOscillator { get => _systemOscillator; set => Set(ref _systemOscillator, value); }
        public AnalogChanelStatusEnum ChanelStatus { get => _chanelStatus; set => Set(ref _chanelStatus, value); }
    }

    public class AnalogInputInfo : AnalogInfo
    {
        public AnalogInputInfo() : base(new AnalogData()) { }

        protected AnalogInputInfo(AnalogData magnitude) : base(magnitude) { }
    }

    public class VirtualAnalogOutputInfo : AnalogOutputInfo, IVirtualGroupChanel
    {
        public VirtualAnalogOutputInfo() : base(new VirtualAnalogData()) { }

        /// <summary>
        /// A channel named after its place among the info's virtual outputs.
        /// </summary>
        public VirtualAnalogOutputInfo(IInfo info) : this()
        {
            Name = "Out" + (info.VirtualAnalogOutputChanels.Count + 1);
        }
    }

    public class VirtualAnalogInputInfo : AnalogInputInfo, IVirtualGroupChanel
    {
        public VirtualAnalogInputInfo() : base(new VirtualAnalogData()) { }
    }

    /// <summary>
    /// A binary channel of the tree; T is the concrete class, which is also the type of its
    /// items and of its Parent.
    /// </summary>
    public abstract class DigitalInfo<T> : ChanelNode<T, T>, IDigitalData, IHardwareDigitalData
        where T : DigitalInfo<T>
    {
        private DigitalIOTypeEnum _chanelType;
        private bool _isEnabled = true;
        private bool _isBlocked;

        public DigitalIOTypeEnum ChanelType { get => _chanelType; set => Set(ref _chanelType, value); }
        public bool IsEnabled { get => _isEnabled; set => Set(ref _isEnabled, value); }
        public bool IsBlocked { get => _isBlocked; set => Set(ref _isBlocked, value); }

        /// <summary>
        /// Takes an emptied node out of its parent.
        /// </summary>
        public void DeleteZerro()
        {
            if (Count == 0 && Parent != null)
                Parent.Remove((T)this);
        }
    }

    public class DigitalInputInfo : DigitalInfo<DigitalInputInfo>
    {
        private InputTriggerEnum _trigger = InputTriggerEnum.Off;

        /// <summary>A virtual input's trigger is that of the device inputs it holds.</summary>
        public InputTriggerEnum Trigger
        {
            get => _trigger;
            set
            {
                if (Set(ref _trigger, value))
                    foreach (var item in this)
                        item.Trigger = value;
            }
        }
    }

    public class DigitalOutputInfo : DigitalInfo<DigitalOutputInfo>
    {
        private DigitalOutputTriggerEnum _trigger;

        /// <summary>A virtual output's trigger is that of the device outputs it holds.</summary>
        public DigitalOutputTriggerEnum Trigger
        {
            get => _trigger;
            set
            {
                if (Set(ref _trigger, value))
                    foreach (var item in this)
                        item.Trigger = value;
            }
        }
    }

    public class VirtualDigitalInputInfo : DigitalInputInfo, IVirtualGroupChanel
    {
        public VirtualDigitalInputInfo() { }

        public VirtualDigitalInputInfo(IInfo info)
        {
            Name = "In" + (info.VirtualDigitalInputs.Count + 1);
        }
    }

    public class VirtualDigitalOutputInfo : DigitalOutputInfo, IVirtualGroupChanel
    {
        public VirtualDigitalOutputInfo() { }

        public VirtualDigitalOutputInfo(IInfo info)
        {
            Name = "Out" + (info.VirtualDigitalOutputs.Count + 1);
        }
    }
}
