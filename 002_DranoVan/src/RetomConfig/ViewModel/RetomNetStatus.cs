/*
 * Holds one status record for network details and ping-test progress, with each value exposed as a
 * bindable property on PropertyChangedBase. Most setters store the value and raise a change
 * notification under the property's name only when the value differs. Each value assigned to
 * RoundtripTimeAvrg is counted in _count and folded into a running mean, and it can raise
 * RoundtripTimeMax. Assigning Packets the value of PacketsCount, which defaults to 10, sets
 * IsTestComplited.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using System.Net;
using System.Net.NetworkInformation;

namespace DranoVan.RetomConfig.ViewModel
{
    [Magic]
    public class RetomNetStatus : PropertyChangedBase
    {
        #region Fields

        private IPStatus status;
        /// <summary>
        /// Holds an IPStatus, the status type of ping replies in System.Net.NetworkInformation.
        /// </summary>
        public IPStatus Status
        {
            get { return status; }
            set
            {
                if (status != value)
                {
                    status = value;
                    RaisePropertyChanged("Status");
                }
            }
        }

        private CommunicationNetStatus cnetStatus;
        /// <summary>
        /// The string passed to RaisePropertyChanged must match the property name exactly, spelling
        /// included, or bound views will not update.
        /// </summary>
        public CommunicationNetStatus CastomNetStatus
        {
            get { return cnetStatus; }
            set
            {
                if (cnetStatus != value)
                {
                    cnetStatus = value;
                    RaisePropertyChanged("CastomNetStatus");
                }
            }
        }

        /// <summary>
        /// Mean of all samples so far, starting at 0.
        /// </summary>
        private long _roundtripTimeAvrg = 0;
        /// <summary>
        /// Reading back after a set gives the mean, not the assigned value: setting 10 and then 20
        /// reads back 15.
        /// </summary>
        public long RoundtripTimeAvrg
        {
            get
            {
                return _roundtripTimeAvrg;
            }
            set
            {
                // Every value set is a sample, also one equal to the current average.
                // Running mean: the old average is weighted by the samples so far, then _count
                // is bumped before the division. From avg 10 over 2 samples, a new 16 gives
                // (10*2+16)/3 = 12. Integer division truncates each step, so small errors
                // accumulate.
                this._roundtripTimeAvrg = (this._roundtripTimeAvrg * _count++ + value) / this._count;
                // Each sample also raises the shown maximum when it exceeds it.
                if (value > this.RoundtripTimeMax)
                    this.RoundtripTimeMax = value;
                // Raised for every sample, even when the truncated mean does not change.
                RaisePropertyChanged("RoundtripTimeAvrg");
            }
        }

        /// <summary>
        /// Starts at 0, so the first positive sample becomes the maximum. The average setter only
        /// ever raises it; the public setter can also lower it.
        /// </summary>
        private long roundtripTimeMax;
        public long RoundtripTimeMax
        {
            get { return this.roundtripTimeMax; }
            set
            {
                if (this.roundtripTimeMax != value)
                {
                    this.roundtripTimeMax = value;
                    RaisePropertyChanged("RoundtripTimeMax");
                }
            }
        }

        /// <summary>
        /// Packet target for a test.
        /// </summary>
        private int _packets_count = 10;
        private int _packets = 0;

        public int Packets
        {
            get { return this._packets; }
            set
            {
                if (this._packets!= value)
                {
                    this._packets = value;
                    // Completion is only detected on exact equality at the moment Packets changes.
                    // Going from 9 to 11 with a target of 10 never sets the flag.
                    if (this._packets == this._packets_count)
                        this.IsTestComplited = true;
                    RaisePropertyChanged("Packets");
                }
            }
        }

        public int PacketsCount
        {
            get { return this._packets_count; }
            // Changing the target does not re-check the current Packets value against it.
            internal set
            {
                if (this._packets_count != value)
                {
                    this._packets_count = value;
                    RaisePropertyChanged("PacketsCount");
                }
            }
        }

        /// <summary>
        /// Backs SuccessPackets and is separate from _packets, which backs Packets.
        /// </summary>
        private int packets;
        public int SuccessPackets
        {
            get { return this.packets; }
            set
            {
                if (this.packets != value)
                {
                    this.packets = value;
                    RaisePropertyChanged("SuccessPackets");
                }
            }
        }

        private bool isTestCompleted;
        public bool IsTestComplited
        {
            get { return this.isTestCompleted; }
            // Within this class, only the Packets setter assigns this flag, and only ever to true.
            internal set
            {
                if (this.isTestCompleted != value)
                {
                    this.isTestCompleted = value;
                    RaisePropertyChanged("IsTestComplited");
                }
            }
        }

        private IPAddress ipAddress;
        /// <summary>
        /// Like the properties below it, this one notifies only when the new value differs from the
        /// stored one.
        /// </summary>
        public IPAddress NET_IPAddress
        {
            get { return this.ipAddress; }
            set
            {
                if (this.ipAddress != value)
                {
                    this.ipAddress = value;
                    RaisePropertyChanged("NET_IPAddress");
                }
            }
        }

        private IPAddress netmask;
        public IPAddress NET_Netmask
        {
            get { return this.netmask; }
            set
            {
                if (this.netmask != value)
                {
                    this.netmask = value;
                    RaisePropertyChanged("NET_Netmask");
                }
            }
        }

        private IPAddress ipGateway;
        public IPAddress NET_IPGateway
        {
            get { return this.ipGateway; }
            set
            {
                if (this.ipGateway != value)
                {
                    this.ipGateway = value;
                    RaisePropertyChanged("NET_IPGateway");
                }
            }
        }

        private string hostName;
        public string NET_HostName
        {
            get { return this.hostName; }
            set
            {
                // String != compares by content, so assigning an equal string raises nothing.
                if (this.hostName != value)
                {
                    this.hostName = value;
                    RaisePropertyChanged("NET_HostName");
                }

            }
        }

        private string hwAddress;
        public string NET_HWAddress
        {
            get { return this.hwAddress; }
            set
            {
                if (this.hwAddress != value)
                {
                    this.hwAddress = value;
                    RaisePropertyChanged("NET_HWAddress");
                }

            }
        }

        /// <summary>
        /// Starts null. Because the comparison is on a nullable bool, a change from null to false
        /// also counts as a change.
        /// </summary>
        private bool? _isAssociated = null;
        public bool? IsAssociated
        {
            get
            {
                return _isAssociated;
            }
            set
            {
                if (_isAssociated != value)
                {
                    _isAssociated = value;
                    RaisePropertyChanged("IsAssociated");
                }
            }
        }

        /// <summary>
        /// Number of samples behind RoundtripTimeAvrg. It is only ever incremented in this class,
        /// so the mean spans every sample since construction.
        /// </summary>
        private int _count = 0;

        private Retom retom;
        public Retom Retom
        {
            get { return this.retom; }
            set
            {
                // Casting both sides to object forces a reference comparison. Any equality
                // operators on Retom are bypassed, so only a different instance raises
                // notification.
                if ((object)this.retom != (object)value)
                {
                    this.retom = value;
                    RaisePropertyChanged("Retom");
                }
            }
        }


        #endregion

    }
}
