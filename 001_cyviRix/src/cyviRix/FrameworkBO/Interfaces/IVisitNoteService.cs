/*
 * Creates visits from appointments, either in full with a note type and user or minimally from the
 * appointment alone, and links an existing visit to an appointment. It also sets initial values,
 * checks a provider's EMR license and manages visit comment rows.
 */
using System;
using AppService.Frameworks.Validation;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Interfaces
{
	public interface IVisitNoteService
    {
        /// <summary>
        /// idForNewVisit is optional and defaults to null; passing it lets the caller fix the new
        /// visit's id.
        /// </summary>
        CommandResult<Visit> CreateFullVisitFromAppointment(ObjectContext objectContext, Guid appointmentId, Guid clinicalNoteTypeId, Guid currentUserId, Guid? idForNewVisit = null);

        CommandResult<Visit> CreateMinimalVisitFromAppointment(ObjectContext objectContext, Guid appointmentId);

        CommandResult<Visit> AssociateVisitToAppointment(ObjectContext objectContext, Guid visitId, Guid appointmentId);

        void InitValues(Visit visit, Guid currentUserId);

        bool IsLicensedForEmr(Provider provider);
        
		(bool added, VisitComment commentToUse) AddOrGetCommentRow (Visit objVisit, Guid currentUserId);
        
        /// <summary>
        /// AddOrGetCommentRow, above, reports through its added flag whether it made a new comment
        /// row; this member takes the context and visit to remove an added one.
        /// </summary>
        void RemoveAddedVisitComment(ObjectContext oc, Visit visit);
    }
}
