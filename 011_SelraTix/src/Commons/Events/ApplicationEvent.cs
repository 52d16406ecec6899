namespace SelraTix.Commons.Events
{
    /// <summary>
    /// Base of the messages that parts of an application send each other.
    /// </summary>
    public class ApplicationEvent
    {
        public ApplicationEvent(string payload)
        {
            Payload = payload;
        }

        public string Payload { get; }
    }
}
