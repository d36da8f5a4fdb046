/*
 * Shows the virtual binary outputs of the configuration model and limits how many outputs of one
 * device may have a special trigger. When a combo box gives an output the trigger Control,
 * Blocking or Alarm, each member channel's device is checked. If that device has more than two
 * outputs with such triggers, a localized message is shown and the output returns to its previous
 * trigger. Manual mode depends only on the program identifier.
 */
using CalvaZa.NotifyPropertyChanged;
using RetDriver.Info;
using RetDriver.Info.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DranoVan.RetomConfig.Resources;

namespace DranoVan.RetomConfig.ViewModel
{
    #region BinaryOutputsViewModel
    public class BinaryOutputsViewModel : ChanelsBaseViewModel<VirtualDigitalOutputInfo>
    {
        /// <summary>
        /// Only the getter is overridden, so assignment still goes through the base setter.
        /// </summary>
        public override RetDriver.Info.Base.IInfo InfoModel { get => base.InfoModel; }

        public IList<DigitalOutputInfo> Items
        { get { return _retominfomodel == null ? CalvaZa.NotifyPropertyChanged.NotifyObservableCollection<DigitalOutputInfo>.Empty() : _retominfomodel.VirtualDigitalOutputs; } }

        public override bool IsManualMode
        {
            get
            {
                // Only the two identifiers listed in the cases give manual mode; any other value
                // gives false.
                switch (GetProgrammGUID())
                {
                    case 0x01: // Мажор
                    case 0x0C: // Мажор
                        return true;                        
                    default:
                        return false;
                }
            }
        }

        #region Обработчики событий

        public void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (comboBox == null || comboBox.Tag == null)
                return;

            var item = comboBox.Tag as DigitalOutputInfo;

            if (item == null)
                return;

            // добавленные элементы
            var addedItems = from x in e.AddedItems.OfType<DigitalOutputTriggerEnum>()
                             select x;
            if (addedItems == null)
                return;

            // удаленные элементы
            var removedItems = from x in e.RemovedItems.OfType<DigitalOutputTriggerEnum>()
                               select x;

            // A change with no previous trigger is ignored, because there would be nothing to
            // revert to.
            if (removedItems == null || removedItems.Count() == 0)
                return;

            // The limit check runs only when the new trigger is a special one.
            if (addedItems.Any(x => IsActivInBinaryOutput(x)))
            {
                if (item.Count() > 0)
                {
                    foreach (var chanel in item)
                    {
                        // The count covers the whole device the channel belongs to. Three special
                        // outputs give 3 > 2 and the change is undone; two are allowed.
                        if (chanel.ParentRetom != null && chanel.ParentRetom.RetomDigitalOutputs.Where(x => IsActivInBinaryOutput(x.Trigger)).Count() > 2)
                        {
                            Window window = null;
                            // The message gets an owner window only when Parent is a
                            // FrameworkElement; otherwise it is shown without one.
                            if (Parent is FrameworkElement)
                                window = Window.GetWindow(Parent as FrameworkElement);

                            Windows.Core.MessageBox.Show(window, RetomConfigLocalization.BinaryOutputsViewModel.MoreThan2SpecialOutput.GetValue(),
                                 RetomConfigLocalization.Message.ErrorTitle.GetValue(),
                                 MessageBoxButton.OK, MessageBoxImage.Asterisk);

                            item.Trigger = removedItems.First();

                            // Stops after the first device over the limit, so the message is shown
                            // only once.
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Control, Blocking and Alarm count toward the per-device limit of two; every other
        /// trigger does not.
        /// </summary>
        private bool IsActivInBinaryOutput(DigitalOutputTriggerEnum type)
        {
            switch(type)
            {
                case DigitalOutputTriggerEnum.Control:
                case DigitalOutputTriggerEnum.Blocking:
                case DigitalOutputTriggerEnum.Alarm:
                    return true;
                default:
                    return false;
            }
        }

        #endregion
    }

    #endregion
}
