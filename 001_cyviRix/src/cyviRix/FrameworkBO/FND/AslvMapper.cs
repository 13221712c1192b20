/*
 * Registers AutoMapper maps from business objects to activity-since-last-visit DTOs. In each map,
 * one DTO member takes its value from a source member with a different name, such as a Uid field
 * or NotesHTML. AutoMapper fills the other members by matching names.
 */
using AppService.Core.Models.FND.ActivitySinceLastVisit;
using AutoMapper;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FND
{
    public class AslvMapper : Profile
    {
        public AslvMapper()
        {
            CreateMap<HospitalRound, AslvHospitalRoundDto>()
                .ForMember(x => x.HospitalRoundId, x =>
                {
                    x.MapFrom(y => y.HospitalRoundUid);
                });

            CreateMap<Message, AslvMessageEventDto>()
                .ForMember(x => x.MessageId, x =>
                {
                    x.MapFrom(y => y.MessageUid);
                });

            CreateMap<ListEventType, AslvMessageEventDto.EventTypeDto>()
                .ForMember(x => x.Id, x =>
                {
                    x.MapFrom(y => y.EventTypeUid);
                });

            CreateMap<PatientPersistentNoteHistory, ActivitySinceLastVisitSummaryDto>()
                .ForMember(x => x.Content, x =>
                {
                    x.MapFrom(y => y.NotesHTML);
                });

            // This is a second source for the same summary DTO. Its Content also comes from
            // NotesHTML, so both kinds of note arrive as HTML in the one field.
            CreateMap<ASLVAdditionalInformation, ActivitySinceLastVisitSummaryDto>()
                .ForMember(x => x.Content, x =>
                {
                    x.MapFrom(y => y.NotesHTML);
                });
        }
    }
}
