using System;
using RetDriver.Info;
using RetDriver.Info.Commands;
using RetDriver.Info.Enums;
using Dynamics.Frameworks.Relay.ComponentModel;

namespace DranoVan.StatusBar.ViewModel
{

    /// <summary>
    /// Класс "Модель представления для "состояния синхронизации времени ретома".
    /// </summary>
    public class RetomTimeStatusViewModel : NotificationBaseObject
    {
        /// <summary>
        /// конструктор
        /// </summary>
        /// <param name="retom"></param>
        public RetomTimeStatusViewModel(Retom retom)
        {
            Retom = retom;
        }

        /// <summary>
        /// возвращает информацию о ретоме
        /// </summary>
        public Retom Retom { get; private set; }

        /// <summary>
        /// возвращает отметку времени во внутреннем формате ретома
        /// </summary>
        public ulong? DeviceTicks { get; private set; }

        /// <summary>
        /// возвращает отметку времени в читаемом формате
        /// </summary>
        public DateTime? DeviceTime { get; private set; }


        public void UpdateState()
        {
            // Cleared first so that no stale time is shown while an answer is pending or when no
            // request is made.
            UpdateParameters(null);

            // A time request is sent only when the device is connected, supports time sync and is
            // waiting for an Ethernet sync answer.
            if (Retom != null && Retom.RetomInfo is Info && Retom.IsConnected && Retom.CanTimeSynchronization && Retom.RetomInfo.RetomSyncRunningMode == RetomSyncRunningModeEnum.EthernetSyncWaitAnswer)
            {
                (Retom.RetomInfo as Info).RetomCommands.SetRetomSyncRunningMode
                    (_ =>
                    {
                        UpdateParameters(Retom.Driver.GetRetomTime());
                    });
            }
        }

        private void UpdateParameters(ulong? ticks)
        {
            DeviceTicks = ticks;
            OnPropertyChanged(nameof(DeviceTicks));

            // Ticks are 100 ns units counted from the Unix epoch; for example, 10,000,000 ticks is
            // one second after it. Zero maps to DateTime(0), not the epoch. Values beyond
            // DateTime.MaxValue make AddTicks throw.
            if (ticks.HasValue)
                DeviceTime = ticks.Value == 0 ? new DateTime(0L) : new DateTime(1970, 1, 1).AddTicks((long)ticks.Value);
            else
                DeviceTime = null;
            OnPropertyChanged(nameof(DeviceTime));
        }
    }

}
