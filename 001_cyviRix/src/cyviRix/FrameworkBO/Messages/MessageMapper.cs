/*
 * AutoMapper profile that maps ViewMessageFilter rows to MessageCenterMessageDto, taking Pk from
 * MessageUid and turning the non-nullable date fields into nullable values through AsNullable.
 */
using AutoMapper;
using AppService.Core.Models.Messages;
using AppService.Frameworks.Core.Extensions;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Messages
{
    public class MessageMapper : Profile
    {
        public MessageMapper()
        {
            // DateCompleted reads from the view's DateCompletedNull field instead of its
            // DateCompleted field.
            CreateMap<ViewMessageFilter, MessageCenterMessageDto>()
                .ForMember(x => x.Pk, o => o.MapFrom(s => s.MessageUid))
                .ForMember(x => x.DateCompleted, o => o.MapFrom(s => s.DateCompletedNull))
                .ForMember(x => x.DateToBeCompleted, o => o.MapFrom(s => s.DateToBeCompleted.AsNullable()))
                .ForMember(x => x.ApproveDate, o => o.MapFrom(s => s.ApproveDate.AsNullable()))
                .ForMember(x => x.LastModifiedDate, o => o.MapFrom(s => s.LastModifiedDate.AsNullable()));
        }
    }
}
