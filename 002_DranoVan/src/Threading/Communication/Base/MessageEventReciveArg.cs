using DranoVan.Threading.Communication.Enums;
using System;
using System.Xml.Linq;

namespace DranoVan.Threading.Communication.Base
{
    /// <summary>
    /// An event received from the pipe partner.
    /// </summary>
    public class MessageEventReciveArg : EventArgs
    {
        public MessageEventReciveArg(EventsEnum eventID, XElement query)
        {
            Event = eventID;
            Query = query;
        }

        public EventsEnum Event { get; private set; }

        /// <summary>
        /// The XQuery element that came with the event.
        /// </summary>
        public XElement Query { get; private set; }
    }
}
