/*
 * Looks up a patient's advance-directive attachment group and turns it into DTOs.
 * GetPatientAdvancedDirective loads the patient through a named query in a child context, then
 * reads the attachment group and the attachments from that same context. The Map overloads copy
 * the group and each attachment into their DTO shapes, passing null through unchanged.
 */
using AppService.Core.Models.Fnd.Attachments;
using AppService.Frameworks.Validation;
using Neo.Framework;
using cyviRix.FrameworkBO.Interfaces.Patients;
using cyviRix.Prm.BusinessObject;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Patients
{
    public class PatientAttachmentService : IPatientAttachmentService
    {
        /// <summary>
        /// Returns a failure result when no patient matches patientId. Otherwise it returns the DTO
        /// through an implicit conversion to CommandResult; its group is null when no
        /// advance-directive group is found in the context.
        /// </summary>
        public CommandResult<AdvancedDirectiveAttachmentGroupDto> GetPatientAdvancedDirective(Neo.Core.ObjectContext oc, Guid patientId)
        {
            // The child context is disposed when the using block ends, so every lookup below must
            // happen inside it.
            using (var context = oc.CreateChildContextIfNecessary("PatientAttachmentService"))
            {
                var advanceDirectiveAttachmentGroupDto = new AdvancedDirectiveAttachmentGroupDto();
                var ctx = context.Value;

                var patient = ctx.GetObject<Patient>("LoadAdvancedDirective", "@patientUid", patientId);
                if (patient == null)
                    return CommandResult.Failure<AdvancedDirectiveAttachmentGroupDto>("Invalid patientId");

                // The group is found by its attachment type, not by patient, so it depends on what
                // the patient load brought into ctx.
                var fetchSpec = new Neo.Core.FetchSpecification<AttachmentGroup>() { Qualifier = Neo.Core.Qualifier.Format("AttachmentTypeUid", SystemGuid.AttachmentTypeAdvancedDirective) };
                var advancedDirectiveAttachmentGroup = ctx.GetLocalObject(fetchSpec);

                // Every Attachment in ctx is taken, with no filter by group.
                var attachments = ctx.GetAllLocalObjects<Attachment>();
                var advancedDirectiveDto = Map(advancedDirectiveAttachmentGroup, attachments);

                advanceDirectiveAttachmentGroupDto.AdvancedDirectiveAttachmentGroup = advancedDirectiveDto;

                return advanceDirectiveAttachmentGroupDto;
            }
        }

        /// <summary>
        /// Returns null for a null group, without touching attachments.
        /// </summary>
        private AttachmentGroupDto Map(AttachmentGroup source, Neo.Core.IEntityObjectList<Attachment> attachments)
        {
            if (source == null)
            {
                return null;
            }

            var response = new AttachmentGroupDto()
            {
                AttachmentGroupId = source.AttachmentGroupUid,
                Name = source.Name,
                Attachments = attachments.Select(Map).ToList()
            };

            return response;
        }

        private FndAttachmentDto Map(Attachment source)
        {
            if (source == null)
            {
                return null;
            }

            var response = new FndAttachmentDto()
            {
                AttachmentId = source.AttachmentUid,
                Name = source.Name,
                FileName = source.FileName
            };

            return response;
        }
    }
}
