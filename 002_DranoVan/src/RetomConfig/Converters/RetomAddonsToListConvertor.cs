/*
 * Turns a Retom's add-on flags into an editable list of single add-ons and writes list edits back
 * to the device. Convert splits the flags in the first value into the enum members they contain.
 * When the second value is a Retom, the list's CollectionChanged handler recombines the members
 * and assigns the result to Retom.Addons on the UI thread.
 */
using RetDriver.Info;
using RetDriver.Info.Enums;
using DranoVan.Windows.Base;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace DranoVan.RetomConfig.Converters
{
    class RetomAddonsToListConvertor : DranoVan.Windows.Base.MultiConvertorBase<RetomAddonsToListConvertor>
    {
        private readonly ReadOnlyCollection<RetomAddonsEnum> AllSomeEnumValues = Array.AsReadOnly((RetomAddonsEnum[])Enum.GetValues(typeof(RetomAddonsEnum)));
        protected TaskFactory _uiFactory = null;
        public RetomAddonsToListConvertor()
            : base()
        {
            // FromCurrentSynchronizationContext needs a current synchronization context, so the
            // converter must be created on the UI thread.
            TaskScheduler uiScheduler = TaskScheduler.FromCurrentSynchronizationContext();
            _uiFactory = new TaskFactory(uiScheduler);
        }
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var newColelction = new ObservableCollection<RetomAddonsEnum>(
                                    AllSomeEnumValues.Where(addon => (addon & (RetomAddonsEnum)values[0]) == addon)
                                );
            if (values.Count() > 1 && values[1] is Retom)
            {
                var retom = values[1] as Retom;
                newColelction.CollectionChanged += (sender, e) =>
                {
                    RetomAddonsEnum newValue = 0;
                    foreach (var item in newColelction)
                    {
                        newValue |= item;
                    }
                    // SD and DigitalExpansion may not both stay set, and the one just added
                    // relative to retom.Addons wins. Example: Addons holds DigitalExpansion and
                    // the user adds SD, so exchange has SD and DigitalExpansion is cleared. If
                    // neither is new, SD is kept.
                    if ((newValue & RetomAddonsEnum.SD) > 0 && (newValue & RetomAddonsEnum.DigitalExpansion) > 0)
                    {
                        var exchange = retom.Addons ^ newValue;
                        if ((exchange & newValue & RetomAddonsEnum.SD) > 0)
                        {
                            newValue &= ~RetomAddonsEnum.DigitalExpansion;
                        }
                        else if ((exchange & newValue & RetomAddonsEnum.DigitalExpansion) > 0)
                        {
                            newValue &= ~RetomAddonsEnum.SD;
                        }
                        else
                        {
                            newValue &= ~RetomAddonsEnum.DigitalExpansion;
                        }
                    }
                    // The assignment is queued on the UI scheduler, so it runs after the handler
                    // returns.
                    _uiFactory.StartNew(() =>
                    {
                        retom.Addons = newValue;
                    });
                };
            }

            return newColelction;
        }
    }
}
