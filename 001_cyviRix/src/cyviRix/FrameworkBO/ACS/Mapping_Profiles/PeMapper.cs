/*
 * Defines AutoMapper mappings that build PrmPE objects from three source types: CppPEDescription,
 * ViewFindPEDescription and VisitPE. Destination members that are not configured explicitly are
 * filled by AutoMapper's same-name matching. Members marked Ignore are left at whatever value the
 * destination already holds. Some members are filled by private static helpers that return fixed
 * values without reading the source.
 */
using System;
using AutoMapper;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.ACS.Mapping_Profiles
{
    public class PeMapper : Profile
    {
        public PeMapper()
        {
            // PrmPE members ending in "Null" take the plain display-order values. The three
            // bilateral flags are renamed from Is...Bilateral to ...AllowsBilaterality.
            // FollowUpFlagNull, LifeLong and Notes are never written by this map.
            CreateMap<CppPEDescription, PrmPE>()
                .ForMember(d => d.CountAsBullet, o => o.MapFrom(s => CppPEDescriptionToCountAsBullet(s)))
                .ForMember(d => d.FollowUpFlagNull, o => o.Ignore())
                .ForMember(d => d.LifeLong, o => o.Ignore())
                .ForMember(d => d.NormalFlag, o => o.MapFrom(s => CppPEDescriptionToNormalFlag(s)))
                .ForMember(d => d.Notes, o => o.Ignore())
                .ForMember(d => d.PEDescriptionDisplayOrderNull, o => o.MapFrom(s => s.DisplayOrder))
                .ForMember(d => d.PEParentSystemAllowsBilaterality, o => o.MapFrom(s => s.IsPEParentSystemBilateral))
                .ForMember(d => d.PEParentSystemDisplayOrderNull, o => o.MapFrom(s => s.PEParentSystemDisplayOrder))
                .ForMember(d => d.PESymptomAllowsBilaterality, o => o.MapFrom(s => s.IsPESymptomBilateral))
                .ForMember(d => d.PESymptomDisplayOrderNull, o => o.MapFrom(s => s.PESymptomDisplayOrder))
                .ForMember(d => d.PESystemAllowsBilaterality, o => o.MapFrom(s => s.IsPESystemBilateral))
                .ForMember(d => d.PESystemDisplayOrderNull, o => o.MapFrom(s => s.PESystemDisplayOrder))
                .ForMember(d => d.PESystemColorIDNull, o => o.MapFrom(s => CppPEDescriptionToPESystemColorIDNull(s)))
                .ForMember(d => d.RelEMKeyComponentBulletUid, o => o.MapFrom(s => CppPEDescriptionToRelEMKeyComponentBulletUid(s)));

            // Names and display orders come from the source's Effective* properties, not from
            // same-named members. So PEDescriptionName is read from EffectiveName, even if the
            // source also has a PEDescriptionName. The bilaterality value, follow-up flag and
            // system colour are skipped.
            CreateMap<ViewFindPEDescription, PrmPE>()
                .ForMember(d => d.BilateralityValueNull, o => o.Ignore())
                .ForMember(d => d.FollowUpFlagNull, o => o.Ignore())
                .ForMember(d => d.NormalFlag, o => o.MapFrom(s => s.EffectiveNormalFlag))
                .ForMember(d => d.Notes, o => o.MapFrom(s => ViewFindPEDescriptionToNotes(s)))
                .ForMember(d => d.PEDescriptionDisplayOrderNull, o => o.MapFrom(s => s.EffectiveDisplayOrder))
                .ForMember(d => d.PEDescriptionName, o => o.MapFrom(s => s.EffectiveName))
                .ForMember(d => d.PEParentSystemDisplayOrderNull, o => o.MapFrom(s => s.EffectiveParentSystemDisplayOrder))
                .ForMember(d => d.PEParentSystemName, o => o.MapFrom(s => s.EffectiveParentSystemName))
                .ForMember(d => d.PESymptomDisplayOrderNull, o => o.MapFrom(s => s.EffectiveSymptomDisplayOrder))
                .ForMember(d => d.PESymptomName, o => o.MapFrom(s => s.EffectiveSymptomName))
                .ForMember(d => d.PESystemColorIDNull, o => o.Ignore())
                .ForMember(d => d.PESystemDisplayOrderNull, o => o.MapFrom(s => s.EffectiveSystemDisplayOrder))
                .ForMember(d => d.PESystemName, o => o.MapFrom(s => s.EffectiveSystemName))
                .ForMember(d => d.PETemplateName, o => o.MapFrom(s => s.EffectiveTemplateName));

            // Only the three bilateral flags need explicit renaming here. Every other PrmPE member
            // relies on name matching against VisitPE.
            CreateMap<VisitPE, PrmPE>()
                .ForMember(d => d.PEParentSystemAllowsBilaterality, o => o.MapFrom(s => s.IsPEParentSystemBilateral))
                .ForMember(d => d.PESymptomAllowsBilaterality, o => o.MapFrom(s => s.IsPESymptomBilateral))
                .ForMember(d => d.PESystemAllowsBilaterality, o => o.MapFrom(s => s.IsPESystemBilateral));
        }

        #region CppPEDescription

        private static bool CppPEDescriptionToCountAsBullet(CppPEDescription src)
        {
            // Returns false for any input, so every PrmPE mapped from a CppPEDescription has
            // CountAsBullet false.
            return false;
        }

        private static bool CppPEDescriptionToNormalFlag(CppPEDescription src)
        {
            // Returns true for any input, so every such PrmPE is marked normal.
            return true;
        }

        private static short CppPEDescriptionToPESystemColorIDNull(CppPEDescription src)
        {
            // Returns 0 for any input, so the colour ID is always 0 after this map.
            return 0;
        }

        private static Guid CppPEDescriptionToRelEMKeyComponentBulletUid(CppPEDescription src)
        {
            // Returns Guid.Empty for any input, so no bullet is linked through this map.
            return Guid.Empty;
        }

        #endregion

        #region ViewFindPEDescription

        private static string ViewFindPEDescriptionToNotes(ViewFindPEDescription src)
        {
            // Returns null for any input, so Notes receives null instead of any value from the
            // source.
            return null;
        }

        #endregion
    }
}
