/*
 * Registers AutoMapper maps that carry rows from CppRos and from the ViewFindRosSystemSymptom view
 * into PrmRos, and between PrmRos and VisitRos in both directions. The deny flag has a different
 * name on each type (DenyFlag, EffectiveDenyFlag, DefaultDeny), so every map renames it
 * explicitly. PrmRos acts as the common shape that the other types pass through.
 */
using AutoMapper;

using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.VELVENO
{
    public class RosMapper : AutoMapper.Profile
    {
        /// <summary>
        /// All maps are declared in the constructor, and AutoMapper reads them when this profile is
        /// added to a configuration.
        /// </summary>
        public RosMapper()
        {
            // FollowUpFlagNull and Notes are ignored here, so mapping from CppRos leaves them as
            // the new PrmRos holds them, and destination validation does not flag them as
            // unmapped.
            this.CreateMap<CppRos, PrmRos>()
                .ForMember(d => d.DefaultDeny, o => o.MapFrom(s => s.DenyFlag))
                .ForMember(d => d.FollowUpFlagNull, o => o.Ignore())
                .ForMember(d => d.Notes, o => o.Ignore());

            // Validation checks source members here, so every PrmRos member must reach VisitRos.
            // DefaultDeny reaches VisitRos through DenyFlag, under a different name.
            this.CreateMap<PrmRos, VisitRos>(MemberList.Source)
                .ForMember(d => d.RosSystemSystemDisplayOrder, o => o.MapFrom(s => s.RosSystemDisplayOrder))
                .ForMember(d => d.DenyFlag, o => o.MapFrom(s => s.DefaultDeny))
                .ForSourceMember(s => s.DefaultDeny, o => o.DoNotValidate())
                .DisableCtorValidation();

            // Most values come from the view's Effective-prefixed columns rather than from
            // same-named ones, so PrmRos receives the effective names, orders and deny flag.
            this.CreateMap<ViewFindRosSystemSymptom, PrmRos>()
                .ForMember(d => d.DefaultDeny, o => o.MapFrom(s => s.EffectiveDenyFlag))
                .ForMember(d => d.DisplayOrder, o => o.MapFrom(s => s.EffectiveSymptomDisplayOrder))
                .ForMember(d => d.FollowUpFlagNull, o => o.Ignore())
                .ForMember(d => d.Notes, o => o.MapFrom(s => ViewFindRosSystemSymptomToNotes(s)))
                .ForMember(d => d.RosSymptomName, o => o.MapFrom(s => s.EffectiveRosSymptomName))
                .ForMember(d => d.RosSystemDisplayOrder, o => o.MapFrom(s => s.EffectiveSystemDisplayOrder))
                .ForMember(d => d.RosSystemName, o => o.MapFrom(s => s.EffectiveRosSystemName));

            // DenyFlag maps back to DefaultDeny, reversing the name that the PrmRos-to-VisitRos
            // map uses.
            this.CreateMap<VisitRos, PrmRos>()
                .ForMember(d => d.DefaultDeny, o => o.MapFrom(s => s.DenyFlag));
        }

        /// <summary>
        /// Invoked through MapFrom for each mapped view row to produce the PrmRos Notes value.
        /// </summary>
        private static string ViewFindRosSystemSymptomToNotes(ViewFindRosSystemSymptom src)
        {
            string res = null;

            return res;
        }
    }
}
