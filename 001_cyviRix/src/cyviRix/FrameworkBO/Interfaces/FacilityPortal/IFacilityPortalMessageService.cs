/*
 * Declares the facility portal messaging contract: creating messages and threads, replying,
 * completing, marking read, counting messages, and listing received messages and threads. It also
 * holds a header formatter and a lookup of program and service site ids for a Message. Most calls
 * take an ObjectContext and the acting user, given as a Guid or a CurrentUser, and most answer
 * through a CommandResult.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FacilityPortal;
using AppService.Core.Models.Users;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Core.Repositories;

namespace cyviRix.FrameworkBO.Interfaces.FacilityPortal
{
    public interface IFacilityPortalMessageService
    {
        CommandResult<Guid> CreateMessage(ObjectContext objectContext, Guid currentUserId, CreateFacilityPortalMessageDto createFacilityPortalMessageDto);

        /// <summary>
        /// Takes no ObjectContext; it is handed the Message_Facility_Portal directly along with the
        /// creation DTO.
        /// </summary>
        CommandResult<Guid> CreateMessageThread(Guid currentUserId, Message_Facility_Portal facilityPortalMessage, CreateFacilityPortalMessageDto createFacilityPortalMessageDto);
        /// <summary>
        /// Replies to the message thread.
        /// </summary>
        CommandResult<Guid> ReplyToMessage(ObjectContext objectContext, Guid currentUserId, FacilityPortalReplyMessageDto facilityPortalReplyMessageDto);
        CommandResult<Guid> CompleteMessage(ObjectContext objectContext, Guid currentUserId, FacilityPortalReplyMessageDto completedFacilityPortalMessageDto);
        /// <summary>
        /// msgThreadListLength is nullable, so callers may omit it.
        /// </summary>
        CommandResult<Guid> SetMessageRead(ObjectContext objectContext, CurrentUser currentUser, Guid messageId, Int32? msgThreadListLength);

        /// <summary>
        /// Determines the count of unread messages (urgent/non-urgent) of Facility Portal for a given portal user.
        /// </summary>
        /// <param name="urgencyLimit">The urgency limit is lowest priority that should be considered as urgent.</param>
        IEnumerable<FpMessagesCountsResultDto> GetMessageCounts(ObjectContext objectContext, Guid currentUserId, IListRepository _listRepository,
            Guid? messageTypeId = null, int urgencyLimit = -1);

        IEnumerable<FpMessagesReceivedDto> GetReceivedMessages(ObjectContext objectContext, CurrentUser currentUser, FpReceivedMessageParamsDto rcvMsgParamsDto);

        /// <summary>
        /// One method serves both counts, and the read flag chooses between them.
        /// </summary>
        CommandResult<int> GetReadOrUnreadMessageCount(ObjectContext objectContext, CurrentUser currentUser, bool read);

        /// <summary>
        /// Gets the message thread.
        /// </summary>
        CommandResult<IEnumerable<FpThreadMessageDto>> GetMessageThread(ObjectContext objectContext, CurrentUser currentUser, Guid messageUid);

        CommandResult<Guid> GetDefaultMessageUrgency(ObjectContext objectContext);

        /// <summary>
        /// A string helper that takes no context or user argument.
        /// </summary>
        string FormatMessageHeader(string messageSubTypeName, string messageSubject);

        /// <summary>
        /// Works from a Message alone, with no context argument, and returns Guids.
        /// </summary>
        List<Guid> GetPatientProgramsAndServiceSites(Message message);
    }
}
