/*
 * View model holding a value plus column and row binding objects, each raising PropertyChanged
 * under its own property name only when the assigned object differs.
 */
using DranoVan.Windows.Base;
using System.Diagnostics;

namespace DranoVan.RetomConfig.Base
{
    public class MappedValue : ViewModelBase
    {
        object value;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object columnBinding;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private object rowBinding;
        public object ColumnBinding { get => this.columnBinding; set { if (this.columnBinding != value) { this.columnBinding = value; this.RaisePropertyChanged("ColumnBinding"); } } }
        public object RowBinding { get => this.rowBinding; set { if (this.rowBinding != value) { this.rowBinding = value; this.RaisePropertyChanged("RowBinding"); } } }

        /// <summary>
        /// The != on object compares references, so assigning a new box holding an equal value type
        /// still raises the event.
        /// </summary>
        public object Value { get => this.value;
            set {
                if (this.value!= value)
                {
                    this.value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }

    }
}
