using System;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A scheduling calendar, whatever table or view it is read from.</summary>
    public interface ICalendar
    {
        Guid CalendarUid { get; }
        Guid DefaultProviderUid { get; }
        Guid DefaultServiceSiteUid { get; }
        string Name { get; }
        string ExternalID { get; }
        string TimeZone { get; }
    }
}
