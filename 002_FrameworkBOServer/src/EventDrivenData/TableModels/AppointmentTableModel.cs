/*
 * Row shape for the Appointment table monitor. SqlTableDependency fills each property from the
 * column of the same name, with identifiers as Guid and the start, end and last-modified times as
 * DateTime.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.EventDrivenData.TableModels
{
    public class AppointmentTableModel 
    {
        public Guid AppointmentUid { get; set; }
        public Guid AppointmentTypeUid { get; set; }
        public Guid AppointmentStatusUid { get; set; }
        public Guid CalendarUid { get; set; }
        public Guid RoomUid { get; set; }
        public DateTime StartDateTime { get; set; }
        public DateTime EndDateTime { get; set; }
        public DateTime LastModifiedDate { get; set; }
    }
}
