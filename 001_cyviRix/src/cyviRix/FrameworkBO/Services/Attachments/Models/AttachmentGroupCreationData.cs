/*
 * Carries the data for one attachment group: its type, name, note, the owning person or
 * responsible party, an optional visit, and the attachments to create. ValidateAndThrow checks all
 * of it, and the creation service calls it before building anything. The second factory maps a set
 * of portal-style arguments onto the first one.
 */
using Guid = System.Guid;
using System;
using System.Linq;
using System.Collections.Generic;
using FluentValidation.Results;
using FluentValidation;

namespace cyviRix.FrameworkBO.Services.Attachments.Models;

public class AttachmentGroupCreationData
{
    public static AttachmentGroupCreationData CreateAttachmentGroupCreationData(Guid attachmentTypeUid, string attachmentGroupName, Guid personUid, System.Guid? visitUid = null, System.Guid? accountResponsiblePartyUid = null, string attachmentGroupNote = null, bool requirePersonUidOrResponsiblePartyUid = true)
    {
        var creationData = new AttachmentGroupCreationData
        {
            AttachmentGroupName = attachmentGroupName,
            AttachmentGroupNote = attachmentGroupNote,
            AttachmentTypeUid = attachmentTypeUid,
            PersonUid = personUid,
            VisitUid = visitUid,
            AccountResponsiblePartyUid = accountResponsiblePartyUid,
            RequirePersonUidOrResponsiblePartyUid = requirePersonUidOrResponsiblePartyUid
        };

        return creationData;
    }
    
    /// <summary>
    /// The portal's form of the factory: the group belongs to refUid's person and, when given, the encounter
    /// (visit). patientUid and isOthersGroup have no counterpart here. Its callers name the arguments; notes
    /// comes fourth so that no positional call of the factory above can bind here.
    /// </summary>
    public static AttachmentGroupCreationData CreateAttachmentGroupCreationData(Guid attachmentTypeUid, string attachmentGroupName, Guid refUid, string notes, Guid? patientUid, Guid? encounterUid, bool isOthersGroup)
    {
        // The arguments map in order: refUid becomes PersonUid, encounterUid becomes VisitUid,
        // notes becomes the group note, the responsible party is null, and the person-or-party
        // rule keeps its default of true.
        return CreateAttachmentGroupCreationData(attachmentTypeUid, attachmentGroupName, refUid, encounterUid, null, notes);
    }

    /// <summary>
    /// The default of true means an object built with an initializer still requires a person or a
    /// responsible party unless this is set to false.
    /// </summary>
    public bool RequirePersonUidOrResponsiblePartyUid { get; set; } = true;

    public System.Guid AttachmentTypeUid { get; set; }
    public string AttachmentGroupName { get; set; }
    public string AttachmentGroupNote { get; set; }
    public System.Guid PersonUid { get; set; }
    public System.Guid? VisitUid { get; set; }
    public System.Guid? AccountResponsiblePartyUid { get; set; }

    /// <summary>
    /// The list starts empty, so ValidateAndThrow fails until at least one entry is added.
    /// </summary>
    public List<AttachmentCreationData> AttachmentsToCreateList { get; set; } = new List<AttachmentCreationData>();

    public void ValidateAndThrow()
    {
        // All failures are collected before any throw, so an empty type and a blank name together
        // produce one ValidationException with two failures.
        var errors = new List<ValidationFailure>();

        try
        {
            var attachmentTypeUid = AttachmentTypeUid;
            if (AttachmentTypeUid == Guid.Empty)
            {
                errors.Add(new ValidationFailure(nameof(AttachmentTypeUid), $"{nameof(AttachmentTypeUid)} is required"));
            }

            if (string.IsNullOrWhiteSpace(AttachmentGroupName))
            {
                errors.Add(new ValidationFailure(nameof(AttachmentGroupName), $"{nameof(AttachmentGroupName)} should not be empty"));
            }

            // Only emptiness is checked here; the entries themselves are validated later by the
            // service's AttachmentCreationDataValidator.
            if (AttachmentsToCreateList.Count == 0)
            {
                errors.Add(new ValidationFailure(nameof(AttachmentsToCreateList), $"{nameof(AttachmentsToCreateList)} must contain one or more entries"));
            }

            if (RequirePersonUidOrResponsiblePartyUid)
            {
                var patientUid = PersonUid;
                
                // This fails only when PersonUid is empty and the responsible party is null or
                // empty; for example, an empty PersonUid with a non-empty responsible party
                // passes.
                if (patientUid == Guid.Empty && (!AccountResponsiblePartyUid.HasValue || AccountResponsiblePartyUid == Guid.Empty))
                {
                    errors.Add(new ValidationFailure("Ids", "One of PersonUid or AccountResponsiblePartyUid is required"));
                }
            }

        }
        catch (Exception)
        {
        }

        // A single FluentValidation ValidationException carries every collected failure at once.
        if (errors.Any())
        {
            throw new ValidationException(errors);
        }
    }

    
    
}
