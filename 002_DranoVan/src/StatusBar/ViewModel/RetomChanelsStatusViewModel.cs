/*
 * View model that splits a Retom's output channels into group 1, group 2 and auxiliary DC sets for
 * the status bar. None of the sets is stored: each is computed from the current Retom on every
 * read. Setting Retom raises change notifications for all three sets and for Retom itself, so
 * bound views query again. With no Retom, each set is null.
 */
using System.Collections.Generic;
using System.Linq;
using RetDriver.Info;
using DranoVan.Windows.Base;
using System.Windows.Controls;
using DranoVan.Tools;
using RetDriver.Info.ViewModel;
using RetDriver.Info.Base;

namespace DranoVan.StatusBar.ViewModel
{
    /// <summary>
    /// Класс "Модель представления для состояния каналов ретома".
    /// </summary>
    public class RetomChanelsStatusViewModel : ViewModelBase
    {
        /// <summary>
        /// поле информации о ретоме 1
        /// </summary>
        private Retom _retom = null;

        /// <summary>
        ///  конструктор
        /// </summary>
        public RetomChanelsStatusViewModel() : base()
        { }

        /// <summary>
        /// Ретом хранит информацию о подключенном ретоме
        /// </summary>
        public Retom Retom
        {
            get
            {
                return _retom;
            }

            set
            {
                // Assigning the same value raises no notifications.
                if (_retom != value)
                {
                    _retom = value;
                    // The channel sets have no setters, so these notifications are the only way
                    // bindings learn that the channels changed.
                    this.RaisePropertyChanged(() => ChanelsGR1);
                    this.RaisePropertyChanged(() => ChanelsGR2);
                    this.RaisePropertyChanged(() => ChanelsGRAuxDC);
                    RaisePropertyChanged(nameof(Retom));
                }
            }
        }

        /// <summary>
        /// Возвращает каналы первой группы
        /// </summary>
        public IEnumerable<AnalogOutputInfo> ChanelsGR1
        {
            get 
            {
                if (_retom == null) return null;
                // Where is deferred: the filter runs again on each enumeration, so later changes
                // inside RetomAnalogOutputChanels show up without any notification.
                return _retom.RetomAnalogOutputChanels.Where(chanel => chanel.SourceType == SourceTypeEnum.GR1);
            }
        }

        /// <summary>
        /// Возвращает каналы Второй группы
        /// </summary>
        public IEnumerable<AnalogOutputInfo> ChanelsGR2
        {
            get
            {
                if (_retom == null) return null;
                return _retom.RetomAnalogOutputChanels.Where(chanel => chanel.SourceType == SourceTypeEnum.GR2);
            }
        }

        /// <summary>
        /// Возвращает Дополнительные каналы
        /// </summary>
        public IEnumerable<AnalogOutputInfo> ChanelsGRAuxDC
        {
            get
            {
                if (_retom == null) return null;
                // Returns the Retom's aux DC collection itself, with no SourceType filter applied.
                return _retom.RetomAuxDCChanels;
            }
        }
    }
}
