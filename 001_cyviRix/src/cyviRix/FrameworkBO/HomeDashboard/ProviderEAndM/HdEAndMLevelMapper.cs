/*
 * Configures AutoMapper to copy ViewEandMLevel rows into HdVisitEAndMLevelDto, reading ProviderId
 * from ProviderUid while the other members map by matching names.
 */
using AutoMapper;
using cyviRix.Prm.BusinessObject;


namespace cyviRix.FrameworkBO.HomeDashboard.ProviderEAndM
{
    public class HdEAndMLevelMapper : Profile
    {
        public HdEAndMLevelMapper()
        {
            CreateMap<ViewEandMLevel, HdVisitEAndMLevelDto>()
                .ForMember(d => d.ProviderId, o =>
                {
                    o.MapFrom(s => s.ProviderUid);
                });
        }
    }

    /// <summary>
    /// Per-provider counts for levels one to five; a null level is left out of bar points and pie
    /// totals.
    /// </summary>
    public class HdVisitEAndMLevelDto
    {
        public string Provider { get; set; }
        public string ProviderId { get; set; }
        public int? Level1 { get; set; }
        public int? Level2 { get; set; }
        public int? Level3 { get; set; }
        public int? Level4 { get; set; }
        public int? Level5 { get; set; }
    }

}
