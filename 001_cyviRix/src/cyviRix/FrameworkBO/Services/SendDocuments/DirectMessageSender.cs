/*
 * Builds one Direct mail message and one attachment from the send data, then passes both to the
 * injected outbound service. Send builds the message first. That step looks up the integration
 * partner for the sender's transmission configuration and throws if none comes back, so a bad
 * configuration fails before anything is sent. Next comes the attachment list, and then the object
 * context. With SaveObjectContextOnSuccess set, a new context is opened on the same server and
 * database and the outbound call is told to save it. Otherwise the caller's context is used with
 * saving off.
 */
using AppService.Frameworks.Validation;
using FrameworkBO.Util.DirectMail;
using Neo.Core;
using System;
using System.Collections.Generic;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.FrameworkBO.Services.SendDocuments.Models;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DirectMessage.Nitor;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
  public class DirectMessageSender : IDirectMessageSender
  {
    /// <summary>
    /// Outbound service that performs the send; it is the only state this class keeps.
    /// </summary>
    private readonly IDirectMessageOutbound directMessageOutbound;

    public DirectMessageSender(IDirectMessageOutbound directMessageOutbound)
    {
      this.directMessageOutbound = directMessageOutbound;
    }

    public CommandResult Send(ObjectContext objectContext, SendDocumentSendData sendData, byte[] bytes, Guid patientUid,
      Guid recordDisclosureAuditUid, bool isStructuredDocument, Guid attachmentUid, string fileNameWithExtension)
    {
      DirectMailMessage directMailMessage = CreateDirectMailMessage(objectContext, sendData, 
        recordDisclosureAuditUid);

      IList<DirectMessageOutboundAttachment> directMessageOutboundAttachments = CreateOutboundAttachments(bytes, 
        isStructuredDocument, attachmentUid, patientUid, fileNameWithExtension);

      if (sendData.SaveObjectContextOnSuccess)
      {
        // DbDataStore is cast to ISqlDataStore to read the server and database names, so a store
        // of any other kind throws InvalidCastException here.
        IDBContext ctx = new DBContext(((ISqlDataStore)objectContext.DbDataStore).DatabaseServer, ((ISqlDataStore)objectContext.DbDataStore).Database);
        // The new context is named after this class and is disposed when the block ends, after
        // SendOutbound returns or throws.
        using (ObjectContext freshObjectContext = ctx.GetObjectContext(nameof(DirectMessageSender)))
        {
          directMessageOutbound.SendOutbound(freshObjectContext, directMailMessage, directMessageOutboundAttachments,
            saveObjectContextOnSuccess: true);
        }
      }
      else
      {
        // The caller's context is passed with saving off, leaving any save to the caller.
        directMessageOutbound.SendOutbound(objectContext, directMailMessage, directMessageOutboundAttachments,
          saveObjectContextOnSuccess: false);
      }

      // Reached only if SendOutbound did not throw; failures reach the caller as exceptions, not
      // as a failed CommandResult.
      return CommandResult.Success();
    }

    private DirectMailMessage CreateDirectMailMessage(ObjectContext objectContext, SendDocumentSendData sendData,
      Guid recordDisclosureAuditUid)
    {
      // The sender's stored password goes through NitorPassword.DecodePassword before it is set on
      // the message.
      string fromPassword = NitorPassword.DecodePassword(sendData.FromAddress.Password);

      // useAutoSubdomain is false because the subdomain is set explicitly from the integration
      // partner below.
      DirectMailMessage directMailMessage = new DirectMailMessage(toEmail: sendData.Recipient.ToAddress.DirectAddress,
        fromEmail: sendData.FromAddress.DirectAddress,
        useAutoSubdomain: false)
      {
        Subject = sendData.Message.Subject,
        PasswordOfFromEmail = fromPassword,
      };

      DirectMessageIntegrationPartner directMessageIntegrationPartner =
        GetDirectMessageIntegrationPartner(objectContext, sendData.FromAddress.TransmissionConfigurationUid);

      // Null covers both an empty TransmissionConfigurationUid, which skips the lookup, and any
      // null the repository returns.
      if (directMessageIntegrationPartner == null)
      {
        throw new ArgumentException(
          $"CreateDirectMailMessage - Unable to send Direct Message, invalid TransmissionConfigurationUid {sendData.FromAddress.TransmissionConfigurationUid}");
      }
      directMailMessage.IntegrationPartnerVersion = directMessageIntegrationPartner.Version;
      directMailMessage.FromAddressSubdomain = directMessageIntegrationPartner.Subdomain;
      AddIdentifiers(directMailMessage, sendData, recordDisclosureAuditUid, directMessageIntegrationPartner.IntegrationPartnerUid);
      AddMessageBody(directMailMessage, sendData);
      return directMailMessage;
    }
    
    private void AddIdentifiers(DirectMailMessage dmm, SendDocumentSendData sendData,
      Guid recordDisclosureAuditUid, Guid integrationPartnerUid)
    {
      DirectMailMessage.IdentifierData identifiers = new DirectMailMessage.IdentifierData()
      {
        RecordDisclosureAuditUid = recordDisclosureAuditUid,
        ProviderUid = sendData.Recipient.RecipientDetails.RecipientUid,
        TransmissionConfigurationUid = sendData.FromAddress.TransmissionConfigurationUid,
        IntegrationPartnerUid = integrationPartnerUid,
      };
      // The two flags are checked independently: ForeignKeyUid goes to each identifier whose flag
      // is set, to both if both are true, and to neither if neither is.
      if (sendData.FromAddress.IsProvider)
      {
        identifiers.SendingProviderUid = sendData.FromAddress.ForeignKeyUid;
      }

      if (sendData.FromAddress.IsOrganization)
      {
        identifiers.SendingServiceSiteUid = sendData.FromAddress.ForeignKeyUid;
      }

      dmm.AddIdentifers(identifiers);
    }

    private void AddMessageBody(DirectMailMessage dmm, SendDocumentSendData sendData)
    {
      // The body is always the message text sent as "text/plain".
      dmm.AddBodyData(sendData.Message.Message, "text/plain");
    }

    private DirectMessageIntegrationPartner GetDirectMessageIntegrationPartner(ObjectContext objectContext,
      Guid transmissionConfigurationUid)
    {
      // An empty Guid returns null without querying the repository.
      if (transmissionConfigurationUid == Guid.Empty)
      {
        return null;
      }

      DirectMessageIntegrationPartner directMessageIntegrationPartner =
        DirectMessageIntegrationPartnerRepository.GetDirectMessageIntegrationPartner(objectContext,
          transmissionConfigurationUid);
      return directMessageIntegrationPartner;
    }

    /// <summary>
    /// Always returns a list of exactly one attachment built from the given bytes.
    /// </summary>
    private IList<DirectMessageOutboundAttachment> CreateOutboundAttachments(byte[] bytes, bool isStructuredDocument,
      Guid attachmentUid, Guid patientUid, string fileNameWithExtension)
    {
      var result = new List<DirectMessageOutboundAttachment>();
      
      string contentType = GetContextType(fileNameWithExtension, bytes);

      DirectMessageOutboundAttachment directMessageOutboundAttachment = new DirectMessageOutboundAttachment()
      {
        Content = bytes,
        FileName = fileNameWithExtension,
        ContentType = contentType,
        IsStructuredDocument = isStructuredDocument,
        AttachmentUid = attachmentUid,
        PatientUid = patientUid,
      };

      result.Add(directMessageOutboundAttachment);

      return result;
    }
    
    private string GetContextType(string fileName, byte[] bytes)
    {
        // A non-empty file name wins: "report.pdf" is mapped by its extension, and the bytes are
        // inspected only when the name is null or empty.
        if (!string.IsNullOrEmpty(fileName))
        {
            return MimeTypeMapping.GetMimeTypeFromFileName(fileName);
        }
        
        return MimeTypeMapping.GetMimeTypeFromBuffer(bytes);
    }
  }
}
