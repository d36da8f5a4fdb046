/*
 * Collects device identification for display: the type and serial number of the first working
 * Retom, the firmware name and version read from the first connected one, and the file name and
 * version of the running executable.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Driver.Core;
using RetDriver.Info;
using RetDriver.Info.Base;
using DranoVan.Windows.Base;
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DranoVan.RetomConfig.ViewModel
{
    class DeviceInformationVM:ViewModelBase
    {
        private readonly Info _retom_info ;
        
        //Конструктор
        public DeviceInformationVM()
        {
            // The firmware fields are read once here; with no connected Retom they stay null.
            _retom_info = Info.RetomInfo;
            var MainRetom = _retom_info.WorkingRetoms.FirstOrDefault(x => x.IsConnected);
            if (MainRetom == null) return;
            RetomFirmwareVersionStruct version = MainRetom.Driver.GetRetomFirmwareVersion();
            EmbeddedSoftware = version.CurrentVersionName;
            EmbeddedSoftwareVersion = version.CurrentVersion;
        }
        //Типоисполнение
        public RetomTypeEnum Type
        {
            get
            {
                // With an empty list, DefaultIfEmpty yields the enum's default value.
                return _retom_info.WorkingRetoms
                    .Select(x => x.Type)
                    .DefaultIfEmpty()
                    .First();
            }
        }
        //Заводской номер
        public string SerialNumber
        {
            get
            {
                // The -1 fallback for an empty list and any other non-positive number both produce
                // an empty string; 1502 would give "1502".
                var retomSN = _retom_info.WorkingRetoms
                    .Select(x => x.RetomSN)
                    .DefaultIfEmpty(-1)
                    .First();
                return (retomSN <= 0) ? "" : retomSN.ToString();
            }
        }

        //Наименование ОПО конфигуратора программного обеспечения ПТК
        public string ExternalSoftware
        {
            get
            {
                // The entry assembly's full path is reduced to just its file name.
                return Path.GetFileName(Assembly.GetEntryAssembly().Location);
            }
        }
        //Версия ОПО конфигуратора программного обеспечения ПТК
        public string ExternalSoftwareVersion
        {
            get
            {
                return Assembly.GetEntryAssembly().GetName().Version.ToString();
            }
        }
        //Наименование ВПО ПТК
        [NoMagic]
        public string EmbeddedSoftware { get; private set; }
        //Версия ВПО ПТК
        [NoMagic]
        public string EmbeddedSoftwareVersion { get; private set; }
    }
}
