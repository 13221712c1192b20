/*
 * Builds new Attachment, AttachmentGroup and RelAttachmentGroup objects inside a caller's
 * ObjectContext from creation data. Each group-creating entry point validates the group data,
 * creates a group, links it through a RelAttachmentGroup to a responsible party or person and
 * optionally a visit, and then builds attachments that point at the group by key.
 * CreateNewDatabaseAttachmentInstance is the one place where attachment fields, content and the
 * optional thumbnail are filled in. No method here saves the context.
 */
using cyviRix.Prm.BusinessObject;
using System.Collections.Generic;
using AttachmentGroup = cyviRix.Prm.BusinessObject.AttachmentGroup;
using Guid = System.Guid;
using FluentValidation;
using Neo.Core;
using Neo.Extensions;
using cyviRix.FrameworkBO.Services.Attachments.Interfaces;
using cyviRix.FrameworkBO.Services.Attachments.Models;

namespace cyviRix.FrameworkBO.Services.Attachments;

public class AttachmentCreationService : IAttachmentCreationService
{
	/// <summary>
	/// Runs the per-attachment rules; every path checks each AttachmentCreationData with it before
	/// building an Attachment.
	/// </summary>
	private readonly AttachmentCreationDataValidator _attachmentCreationDataValidator;

	public AttachmentCreationService(AttachmentCreationDataValidator attachmentCreationDataValidator)
	{
		_attachmentCreationDataValidator = attachmentCreationDataValidator;
	}

	public Attachment CreateAttachment(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData)
	{
		// Group-level checks run first, so an empty list already fails here with a
		// ValidationException.
		attachmentGroupCreationData.ValidateAndThrow();

        // An empty list never reaches this test, so it only rejects two or more entries; for
        // example, a list of two throws ArgumentException naming the list.
        if (attachmentGroupCreationData.AttachmentsToCreateList.Count != 1)
            throw new System.ArgumentException("Only one attachment Allowed",nameof(attachmentGroupCreationData.AttachmentsToCreateList));

		var creationData = attachmentGroupCreationData.AttachmentsToCreateList[0];

		_attachmentCreationDataValidator.ValidateAndThrow(creationData);

		var attachmentGroupName = attachmentGroupCreationData.AttachmentGroupName;
		var attachmentGroupNote = attachmentGroupCreationData.AttachmentGroupNote;
        // The group takes its type from the single attachment rather than from
        // attachmentGroupCreationData.AttachmentTypeUid, although validation still requires that
        // value to be non-empty.
        var attachmentTypeUid = creationData.AttachmentTypeUid;

        var attachmentGroup = this.CreateAttachmentGroup(objectContext, attachmentGroupName, attachmentGroupNote, attachmentTypeUid);

        CreateRelAttachmentGroup(objectContext, attachmentGroup, attachmentGroupCreationData.PersonUid, attachmentGroupCreationData.VisitUid, attachmentGroupCreationData.AccountResponsiblePartyUid);

		var databaseAttachment = this.CreateNewDatabaseAttachmentInstance(objectContext, creationData);

		// Links the attachment to its group by key only, after the attachment has been filled in.
		databaseAttachment.AttachmentGroupUid = attachmentGroup.AttachmentGroupUid;
		
		return databaseAttachment;
	}
	
	public Attachment CreateAttachmentOnly(ObjectContext objectContext, AttachmentCreationData attachmentCreationData)
	{
		// Builds a lone attachment: no group and no RelAttachmentGroup are created, and
		// AttachmentGroupUid is left unset.
		_attachmentCreationDataValidator.ValidateAndThrow(attachmentCreationData);
			    
		var databaseAttachment = this.CreateNewDatabaseAttachmentInstance(objectContext, attachmentCreationData);

		return databaseAttachment;

	}

	public List<Attachment> CreateAttachments(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData)
	{
		attachmentGroupCreationData.ValidateAndThrow();
        
        var attachmentGroup = CreateAttachmentGroup(objectContext, attachmentGroupCreationData.AttachmentGroupName, attachmentGroupCreationData.AttachmentGroupNote, attachmentGroupCreationData.AttachmentTypeUid);

        CreateRelAttachmentGroup(objectContext, attachmentGroup, attachmentGroupCreationData.PersonUid, attachmentGroupCreationData.VisitUid, attachmentGroupCreationData.AccountResponsiblePartyUid);
        
		var attachments = CreateAttachmentForEachAttachmentCreationDataItem(objectContext, attachmentGroupCreationData, attachmentGroup.AttachmentGroupUid);

		return attachments;
	}

	public RelAttachmentGroup CreateRelAttachmentGroupFromCreationData(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData)
	{
        attachmentGroupCreationData.ValidateAndThrow();

        var attachmentGroup = CreateAttachmentGroup(objectContext, attachmentGroupCreationData.AttachmentGroupName, attachmentGroupCreationData.AttachmentGroupNote, attachmentGroupCreationData.AttachmentTypeUid);

        var relAttachmentGroup = CreateRelAttachmentGroup(objectContext, attachmentGroup, attachmentGroupCreationData.PersonUid, attachmentGroupCreationData.VisitUid, attachmentGroupCreationData.AccountResponsiblePartyUid);
        
		// The attachments are created in the context even though only the relationship object is
		// returned.
		var attachments = CreateAttachmentForEachAttachmentCreationDataItem(objectContext, attachmentGroupCreationData, attachmentGroup.AttachmentGroupUid);

		return relAttachmentGroup;
	}

	/// <summary>
	/// Only create Attachmentgroup and Relationship
	/// </summary>
    public RelAttachmentGroup CreateRelAttachmentGroupForExistingAttachment(ObjectContext objectContext, Guid attachmentUid, AttachmentGroupCreationData attachmentGroupCreationData)
    {
        // Validation still rejects an empty AttachmentsToCreateList, so callers must fill it even
        // though this method creates no attachments from it.
        attachmentGroupCreationData.ValidateAndThrow();

        var attachmentGroup = CreateAttachmentGroup(objectContext, attachmentGroupCreationData.AttachmentGroupName, attachmentGroupCreationData.AttachmentGroupNote, attachmentGroupCreationData.AttachmentTypeUid);
        var relAttachmentGroup = CreateRelAttachmentGroup(objectContext, attachmentGroup, attachmentGroupCreationData.PersonUid, attachmentGroupCreationData.VisitUid, attachmentGroupCreationData.AccountResponsiblePartyUid);
        // Loads the existing attachment and moves it by assigning the navigation property rather
        // than AttachmentGroupUid.
        var databaseAttachment = objectContext.GetObject<Attachment>(attachmentUid);
        databaseAttachment.AttachmentGroup = attachmentGroup;
        return relAttachmentGroup;
    }

    private List<Attachment> CreateAttachmentForEachAttachmentCreationDataItem(ObjectContext objectContext, AttachmentGroupCreationData attachmentGroupCreationData, Guid attachmentGroupUid)
    {
        var attachments = new List<Attachment>();

		foreach (var attachmentCreationData in attachmentGroupCreationData.AttachmentsToCreateList)
		{
			// Validation runs inside the loop, so if the third item is invalid the first two
			// attachments already exist in the context when the exception is thrown.
			_attachmentCreationDataValidator.ValidateAndThrow(attachmentCreationData);
        	var databaseAttachment = CreateNewDatabaseAttachmentInstance(objectContext, attachmentCreationData);
			databaseAttachment.AttachmentGroupUid = attachmentGroupUid;

			attachments.Add(databaseAttachment);
		}
		return attachments;
    }

    private Attachment CreateNewDatabaseAttachmentInstance(ObjectContext objectContext, AttachmentCreationData creationData)
    {
        Attachment databaseAttachment;

        // An empty AttachmentUid lets the context choose the key; any other value becomes the new
        // object's key.
        if (creationData.AttachmentUid != System.Guid.Empty)
        {
            databaseAttachment = objectContext.CreateObject<Attachment>(creationData.AttachmentUid);
        }
        else
        {
            databaseAttachment = objectContext.CreateObject<Attachment>();
        }
        
        databaseAttachment.AttachmentTypeUid = creationData.AttachmentTypeUid;
        databaseAttachment.AttachmentContentType = creationData.AttachmentContentType;
        databaseAttachment.FileDate = creationData.CreationTime;
        databaseAttachment.FileName = creationData.FullFileName;
        // Path.GetExtension keeps the leading period: "scan.pdf" gives ".pdf", and a name with no
        // extension gives "".
        databaseAttachment.FileExtension = System.IO.Path.GetExtension(creationData.FullFileName);

        AddAttachmentContent(creationData, databaseAttachment);

        // The thumbnail is made from the same bytes just stored as the content.
        if (creationData.CreateThumbnail)
        {
            AttachmentThumbnailCreator.CreateThumbnail(databaseAttachment, creationData.ByteContent);
        }

        return databaseAttachment;
    }

    private void AddAttachmentContent(AttachmentCreationData creationData, Attachment attachment)
    {
	    attachment.RawAttachment.AttachmentContent = creationData.ByteContent;
        // The size is read back from the stored content, so it is the byte count of ByteContent.
        attachment.AttachmentContentSize = attachment.RawAttachment.AttachmentContent.Length;
    }

    #region Private methods
    private AttachmentGroup CreateAttachmentGroup(ObjectContext objectContext, string attachmentGroupName, string attachmentGroupNote, System.Guid attachmentTypeUid)
	{
		var ag = objectContext.CreateObject<AttachmentGroup>();
        ag.Inactive = false;
        ag.Name = attachmentGroupName;
		// A blank or whitespace-only note is stored as null rather than as text.
		ag.Notes = !string.IsNullOrWhiteSpace(attachmentGroupNote) ? attachmentGroupNote : null;
        ag.AttachmentTypeUid = attachmentTypeUid;
        return ag;
    }


    private RelAttachmentGroup CreateRelAttachmentGroup(ObjectContext objectContext, AttachmentGroup ag, System.Guid personUid, System.Guid? visitUid, System.Guid? accountResponsiblePartyUid)
	{
		// Unlike the group, the relationship gets an explicit fresh Guid key.
		var r = objectContext.CreateObject<RelAttachmentGroup>(System.Guid.NewGuid());
        r.AttachmentGroupUid = ag.AttachmentGroupUid;
        
        // A responsible party takes precedence over a person, so only one of them is set; with
        // both non-empty, PersonUid stays unset.
        if (accountResponsiblePartyUid.HasValue && accountResponsiblePartyUid != System.Guid.Empty)
        {
            r.AccountResponsiblePartyUid = accountResponsiblePartyUid.Value;
        }
        else if (personUid != System.Guid.Empty)
        {
            r.PersonUid = personUid;
        }

        // The visit is set independently of the party and person choice, and only when it is
        // non-null and non-empty.
        if (visitUid.HasValue && visitUid != System.Guid.Empty)
        {
            r.VisitUid = visitUid.Value;
        }

        return r;
	}
	#endregion
}
