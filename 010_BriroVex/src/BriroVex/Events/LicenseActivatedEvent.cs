using SelraTix.Commons.Events;

namespace BriroVex.Events
{
    /// <summary>
    /// License Activated Event (no payload)
    /// </summary>
    class LicenseActivatedEvent : ApplicationEvent
    {
        public LicenseActivatedEvent() : base(string.Empty)
        {
        }
    }
}
