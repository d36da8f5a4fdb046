/*
 * Holds the sender and PropertyChangedEventArgs of one property change, and can link through
 * Inline to another such record so that changes form a chain. The properties are set only in the
 * constructors, and the two-argument constructor leaves Inline null.
 */
using System.ComponentModel;

namespace CalvaZa.NotifyPropertyChanged
{
    /// <summary>
    /// Представляет класс, который несет информацию о аргументах, необходимых для обработки встроенного изменения свойства.
    /// </summary>
    public class InlinePropertyChangedData
    {
        public InlinePropertyChangedData Inline { get; private set; }
        public object Sender { get; private set; }
        public PropertyChangedEventArgs Event { get; private set; }
        public InlinePropertyChangedData(object Sender, PropertyChangedEventArgs Event)
        {
            this.Sender = Sender;
            this.Event = Event;
        }

        public InlinePropertyChangedData(object Sender, PropertyChangedEventArgs Event, InlinePropertyChangedData Inline)
        {
            this.Sender = Sender;
            this.Event = Event;
            this.Inline = Inline;
        }
    }
}
