namespace DranoVan.Threading.Communication.Enums
{
    /// <summary>
    /// Events that the host sends to the connected programs (MessageServer.SendEvent): the events
    /// of its device driver, which the other programs do not see themselves. They go on the wire
    /// by name.
    /// </summary>
    public enum EventsEnum
    {
        RetomEvent,
        StartEvent,
        StopEvent
    }
}
