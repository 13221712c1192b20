/*
 * Records when a user enters and leaves an appointment as RelAppointmentUserHistory rows. Each
 * method opens a sibling of the caller's ObjectContext, saves its change there and disposes that
 * context, so the caller's own context is not the one saved. The caller passes the
 * RelAppointmentUserHistoryUid returned by LogUserEntry to LogUserExit to close the same row.
 */
using System;
using cyviRix.FrameworkBO.Interfaces.Appointments;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Appointments
{
    public class AppointmentUserHistoryService: IAppointmentUserHistoryService
    {

        /// <summary>
        /// Stamps the entry with local DateTime.Now and creates a new history row. It returns the
        /// values written together with the new row's uid.
        /// </summary>
        public AppointmentUserHistoryResponse LogUserEntry(ObjectContext objectContext, Guid appointmentUid, Guid userUid)
        {
            var result = new AppointmentUserHistoryResponse()
            {
                AppointmentUid = appointmentUid,
                UserUid = userUid,
                UserEntryDate = DateTime.Now
            };

            using (var newContext = objectContext.CreateSiblingContext())
            {

                var factory = new RelAppointmentUserHistoryFactory(newContext);
                var newObj = factory.CreateObject();
                newObj.AppointmentUid = result.AppointmentUid;
                newObj.UserUid = result.UserUid;
                newObj.UserEntryDate = result.UserEntryDate;

                newContext.SaveChanges(true, 30);
                // The uid is read only after SaveChanges, and the response carries it back for the
                // later LogUserExit call.
                result.RelAppointmentUserHistoryUid = newObj.RelAppointmentUserHistoryUid;
            }

            return result;
        }

        /// <summary>
        /// Sets UserExitDate on an existing row and returns that row's full data.
        /// </summary>
        public AppointmentUserHistoryResponse LogUserExit(ObjectContext objectContext, Guid relAppointmentUserHistoryUid)
        {
            var result = new AppointmentUserHistoryResponse()
            {
                UserExitDate = DateTime.Now
            };

            using (var newContext = objectContext.CreateSiblingContext())
            {
                var factory = new RelAppointmentUserHistoryFactory(newContext);
                var existingObj = factory.FindObject(relAppointmentUserHistoryUid);
                // If no row matches the uid, nothing is saved. The response then holds only
                // UserExitDate, and its Guid and entry date properties stay at their default
                // values.
                if (existingObj != null)
                {
                    existingObj.UserExitDate = result.UserExitDate;
                    
                    newContext.SaveChanges(true, 30);
                    result.RelAppointmentUserHistoryUid = relAppointmentUserHistoryUid;
                    result.AppointmentUid = existingObj.AppointmentUid;
                    result.UserUid = existingObj.UserUid;
                    result.UserEntryDate = existingObj.UserEntryDate;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Response shared by both methods. It echoes the row's uid, appointment, user and timestamps.
    /// </summary>
    public class AppointmentUserHistoryResponse
    {
        public Guid RelAppointmentUserHistoryUid { get; set; }
        public Guid AppointmentUid { get; set; }
        public Guid UserUid { get; set; }
        public DateTime UserEntryDate { get; set; }
        public DateTime UserExitDate { get; set; }
    }
}
