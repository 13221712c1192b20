/*
 * Maps an ImmunizationHistory business object to an ImmunizationHistoryDto through an AutoMapper
 * profile. Most id fields copy straight across, each source Uid property going to the matching Id
 * property. Derived fields are computed by private helpers that read the source's related objects:
 * the visit procedure, the refusal, the vaccine type and the CPII collection. The map ignores
 * PrintedInLast24Hours, so it keeps whatever value the DTO already holds. Each helper works only
 * on the object being mapped, and CanDelete also reads the current clock.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.History;
using AutoMapper;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.FND.History
{
    public class FndImmunizationHistoryToDtoMapper : Profile
    {
        public FndImmunizationHistoryToDtoMapper()
        {
            // Registering the map in the constructor means these rules take effect once the
            // profile is added to an AutoMapper configuration; each MapFrom lambda is then run per
            // mapped object.
            this.CreateMap<cyviRix.Prm.BusinessObject.ImmunizationHistory, AppService.Core.Models.FND.History.ImmunizationHistoryDto>()
            .ForMember(d => d.ImmunizationHistoryId, d => { d.MapFrom(s => s.ImmunizationHistoryUid); })
            .ForMember(d => d.VaccineId, d => { d.MapFrom(s => s.VaccineUid); })   
            .ForMember(d => d.TypeofVaccineId, d => { d.MapFrom(s => s.TypeofVaccineUid);})
            .ForMember(d => d.TypeofVaccineName, d => { d.MapFrom(s => this.TransformTypeofVaccineName(s));})
            .ForMember(d => d.CanDeleteFromHistory, d => { d.MapFrom(s => this.CanDelete(s));})
            .ForMember(d => d.HistoryType, d => {d.MapFrom(s => this.SetHistoryType(s));})
            .ForMember(d => d.PatientId, d => { d.MapFrom(s => s.PatientUid); })
            .ForMember(d => d.VaccineSiteId, d => { d.MapFrom(s => s.VaccineSiteUid); })
            .ForMember(d => d.VaccineRouteId, d => { d.MapFrom(s => s.VaccineRouteUid); })
            .ForMember(d => d.VaccineFundingSourceId, d => { d.MapFrom(s => s.VaccineFundingSourceUid); })
            .ForMember(d => d.VFCEligibilityId, d => { d.MapFrom(s => s.VFCEligibilityUid); })
            .ForMember(d => d.VaccineMfrId, d => { d.MapFrom(s => s.VaccineMfrUid); })
            .ForMember(d => d.VisitId, d => { d.MapFrom(s => s.VisitUid); })
            .ForMember(d => d.ImmzHistorySourceId, d => { d.MapFrom(s => s.ImmzHistorySourceUid); })
            .ForMember(d => d.ImmzRefusalId, d => { d.MapFrom(s => s.ImmzRefusalUid); })
            .ForMember(d => d.ImmzCompletionId, d => { d.MapFrom(s => s.ImmzCompletionUid); })
            .ForMember(d => d.ImmzReactionId, d => { d.MapFrom(s => s.ImmzReactionUid); })
            .ForMember(d => d.VisitProcedure, d => { d.MapFrom(s => this.VisitProcedure(s)); })
            .ForMember(d => d.PatientRefused, d => { d.MapFrom(s => this.Refused(s)); })
            .ForMember(x => x.PrintedInLast24Hours, o => { o.Ignore(); })
            .ForMember(d => d.Contraindications, d => { d.MapFrom(s => this.Contraindications(s)); });            
        }

        #region  Helpers

        /// <summary>
        /// Builds the nested procedure DTO. When VisitProcedure is absent, it uses Code null,
        /// ProcedureId Guid.Empty, ShortDescription null and MedId -1. VisitProcedureId is copied
        /// from the Uid either way.
        /// </summary>
        private ImmzVisitProcedureDto VisitProcedure(cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            return new ImmzVisitProcedureDto
            {
                VisitProcedureId = immzHist.VisitProcedureUid,
                Procedure = new ImmzProcedureDto
                {
                    Code = immzHist.VisitProcedure != null ? immzHist.VisitProcedure.Code : null,
                    ProcedureId = immzHist.VisitProcedure != null ? immzHist.VisitProcedure.ProcedureUid : Guid.Empty,
                    ShortDescription = immzHist.VisitProcedure != null ? immzHist.VisitProcedure.Procedure.ShortDescription : null,
                    MedId = immzHist.VisitProcedure != null ? immzHist.VisitProcedure.Procedure.FDB_MEDID : -1,
                }

            };
        }
        /// <summary>
        /// Refusal is judged by whether the loaded ImmzRefusal object exists, not by
        /// ImmzRefusalUid.
        /// </summary>
        private bool Refused ( cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            return immzHist.ImmzRefusal == null ? false : true;
        }
        private string GetProcedureCode(cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            string procedureCode = string.Empty;
            if (immzHist.VisitProcedure != null)
            {
                procedureCode = immzHist.VisitProcedure.Procedure.Code;
            }
            return procedureCode;
        }

        /// <summary>
        /// The visit procedure decides the type. If a procedure is present, IsPerformed true gives
        /// Administered and false gives Historical. If no procedure is linked, the type is None.
        /// </summary>
        private ImmunizationHistoryTypes SetHistoryType(cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            ImmunizationHistoryTypes type = ImmunizationHistoryTypes.None;
            if (immzHist.VisitProcedure != null)
            {
                type = immzHist.VisitProcedure.IsPerformed ? ImmunizationHistoryTypes.Administered : ImmunizationHistoryTypes.Historical;
            }
            else
            {
                type = ImmunizationHistoryTypes.None;

            }
            return type;
        }

        /// <summary>
        /// Deletion is allowed only for records that are neither inactivated nor flagged deleted,
        /// and that were created within the last 24 hours.
        /// </summary>
        private bool CanDelete(cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            bool canDelete = false;

            bool alreadyFinalize = immzHist.InactiveDate != null || immzHist.IsDelete == true;
            if (!alreadyFinalize)
            {
                // DateTime.Now is local time, so OriginCreateTime is compared as if it were in the
                // same clock. For example, a record created 23.5 hours ago gives 23.5 and can be
                // deleted, while one created 25 hours ago cannot. Exactly 24 hours still passes
                // because the check uses <=.
                TimeSpan timeSpan = DateTime.Now.Subtract(immzHist.OriginCreateTime);
                if (timeSpan.TotalHours <= 24)
                {
                    canDelete = true;
                }
            }
            return canDelete;
        }

        /// <summary>
        /// A missing vaccine type yields a fixed placeholder string rather than null.
        /// </summary>
        private string TransformTypeofVaccineName(cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            if (immzHist.TypeofVaccine == null)
            {
                return "*****";
            }
            return immzHist.TypeofVaccine.Name;
        }

        /// <summary>
        /// Produces one contraindication DTO per CPII entry, each carrying the parent history's id.
        /// </summary>
        private List<ImmzCPIIDto> Contraindications(cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            List<ImmzCPIIDto> cpiis = new List<ImmzCPIIDto>();
            // The collection is sorted by DisplayOrder, ascending, before the loop reads it. This
            // is why the returned list follows display order. An empty collection gives an empty
            // list.
            immzHist.ImmzCPIIImmunizationHistory.Sort("DisplayOrder", SortDirection.Ascending);
            foreach (ImmzCPII cpii in immzHist.ImmzCPIIImmunizationHistory)
            {
                ImmzCPIIDto cpiiDto = new ImmzCPIIDto
                {
                    ImmunizationHistoryId = immzHist.ImmunizationHistoryUid,
                    ImmzCPIIId = cpii.ImmzCPIIUid,
                    EffectiveDate = cpii.EffectiveDate,
                    ExpirationDate = cpii.ExpirationDate,
                    ImmzContraindicationId = cpii.ImmzContraindicationUid,
                    ImmzReactionId = cpii.ImmzReactionUid,
                    ImmzEvidenceOfImmunityId = cpii.ImmzEvidenceOfImmunityUid,
                    ImmzSpecialIndicationsId = cpii.ImmzSpecialIndicationsUid
                };
                cpiis.Add(cpiiDto);
            }
            return cpiis;
        }
        #endregion
    }
}
