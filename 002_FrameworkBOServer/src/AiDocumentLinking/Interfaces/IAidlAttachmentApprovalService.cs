/*
 * Declares two overloads that yield a CommandResult wrapping a Message, one from config plus a
 * document context and one from a KnO2MessageContext, and a Guid lookup from that same message
 * context.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.AiDocumentLinking.Interfaces
{
	public interface IAidlAttachmentApprovalService
	{
		CommandResult<Message> CreateAttachmentApprovalMessage(ObjectContext objectContext, AidlConfigDto configDto, AidlDocumentContext documentContext);
		CommandResult<Message> CreateAttachmentApprovalMessage(ObjectContext objectContext, KnO2MessageContext messageContext);
		Guid DetermineAttachmentTypeUid(ObjectContext objectContext, KnO2MessageContext messageContext);
	}
}
