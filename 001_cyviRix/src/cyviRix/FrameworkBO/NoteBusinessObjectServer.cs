/*
 * Adds and removes visit diagnoses in the visit's own context. AddDx can first let the diagnosis
 * add-in refuse a diagnosis or swap it for another. It then skips a code the visit already has,
 * creates a VisitDiagnosis, and places it either first, pushing the others down, or after the
 * highest DisplayOrder. AddDxs runs AddDx for each DTO in turn. Removal deletes each diagnosis's
 * procedure links before the diagnosis itself, and the DTO-based RemoveDxs finds its targets by
 * code through SameCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppService.Core.Models.IMO.ImoProblem.Results;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using static AppService.Core.Models.IMO.ImoProblem.Results.ImoTermDto;

namespace cyviRix.FrameworkBO
{
    /// <summary>
    /// The visit note's diagnoses on the server: adds diagnoses to a visit (once per code, at the top or the bottom of
    /// the list, through the diagnosis add-in when one is given) and removes them with their procedure links. The
    /// changes are made in the visit's context; the caller saves.
    /// </summary>
    public class NoteBusinessObjectServer : INoteBusinessObjectServer
    {
        public async Task<IEnumerable<AddDxResultsDto>> AddDxs(IEnumerable<DxDto> dxs, CurrentUserDto user, IDiagnosisAddIn diagnosisAddIn, ObjectContext readOnlyContext, Visit visit,
            bool add2Bottom = false, bool checkExists = true, bool refreshHCC = true)
        {
            // Each AddDx is awaited before the next one starts, so the results come back in input
            // order.
            var results = new List<AddDxResultsDto>();
            foreach (DxDto dx in dxs)
            {
                results.Add(await AddDx(dx, user, diagnosisAddIn, readOnlyContext, visit, add2Bottom, checkExists, refreshHCC));
            }
            return results;
        }

        public Task<AddDxResultsDto> AddDx(DxDto dx, CurrentUserDto user, IDiagnosisAddIn diagnosisAddIn, ObjectContext readOnlyContext, Visit visit,
            bool add2Bottom = false, bool checkExists = true, bool refreshHCC = true)
        {
            var result = new AddDxResultsDto();
            if (diagnosisAddIn != null)
            {
                // When the add-in returns false, this diagnosis is dropped and the result comes
                // back unchanged.
                if (!diagnosisAddIn.ProcessDiagnosis(dx, visit.PatientUid, out string prompt, out DxDto replaceDx, refreshHCC))
                {
                    return Task.FromResult(result);
                }
                // A replacement DTO from the add-in is added in place of the given one.
                dx = replaceDx ?? dx;
            }
            List<VisitDiagnosis> current = CurrentDiagnoses(visit);
            // With checkExists off, a code the visit already has is added again.
            if (checkExists && current.Any(vd => SameCode(vd, dx)))
            {
                return Task.FromResult(result);
            }

            var visitDx = visit.Context.CreateObject<VisitDiagnosis>();
            visitDx.VisitUid = visit.VisitUid;
            visitDx.Code9 = dx.Code9;
            visitDx.Code10 = dx.Code10;
            visitDx.CodeDescription = dx.CodeDescription;
            visitDx.DSMAxis = dx.DSMAxis;
            visitDx.LexicalCodeNull = dx.LexicalCodeNull;
            visitDx.SnomedCTConceptIdNull = dx.SnomedCTConceptIdNull;
            visitDx.HccCommunityFactorsNull = dx.HccCommunityFactorsNull;
            visitDx.HccModelCatNull = dx.HccModelCatNull;
            visitDx.Notes = dx.Notes;
            // When there is no user, the modifier is recorded as Guid.Empty.
            visitDx.LastModifiedByUid = user?.UserUid ?? Guid.Empty;
            visitDx.LastModifiedDate = DateTime.Now;
            // Either the call's flag or the DTO's flag selects bottom placement: with current
            // orders 1, 2 and 5 the new diagnosis gets 6, and on an empty list it gets 1.
            if (add2Bottom || dx.Sort2Bottom)
            {
                visitDx.DisplayOrder = current.Count == 0 ? 1 : current.Max(vd => vd.DisplayOrder) + 1;
            }
            else
            {
                // Top placement moves every undeleted diagnosis down one, so 1, 2, 3 become 2, 3,
                // 4 and the new diagnosis takes 1; deleted diagnoses keep their numbers.
                current.ForEach(vd => vd.DisplayOrder++);
                visitDx.DisplayOrder = 1;
            }
            return Task.FromResult(result);
        }

        public Task<VisitDiagnosis> RemoveDx(VisitDiagnosis visitDx, CurrentUserDto user, Visit visit = null, string eventTag = null)
        {
            // The links are copied into a list first, so the loop doesn't run over a collection
            // that deleting might change.
            foreach (VisitProcedureDiagnosis link in visitDx.VisitProcedureDiagnosisVisitDiagnosis.ToList())
            {
                link.Delete();
            }
            // The links are deleted first so that no procedure link is left pointing at a deleted
            // diagnosis.
            visitDx.Delete();
            return Task.FromResult(visitDx);
        }

        public async Task<VisitDiagnosis> RemoveDxs(IEnumerable<DxDto> dxDtos, CurrentUserDto user, Visit visit = null, string eventTag = null)
        {
            // A visit diagnosis is removed when any DTO has its code; visit must not be null here,
            // because CurrentDiagnoses reads its diagnosis collection.
            List<VisitDiagnosis> visitDxs = CurrentDiagnoses(visit).Where(vd => dxDtos.Any(dx => SameCode(vd, dx))).ToList();
            return await RemoveDxs(visitDxs, user, visit, eventTag);
        }

        /// <summary>Returns the last diagnosis removed, or null when there was none.</summary>
        public async Task<VisitDiagnosis> RemoveDxs(List<VisitDiagnosis> visitDxs, CurrentUserDto user, Visit visit, string eventTag = null)
        {
            VisitDiagnosis removed = null;
            // Diagnoses are removed one at a time, in list order.
            foreach (VisitDiagnosis visitDx in visitDxs)
            {
                removed = await RemoveDx(visitDx, user, visit, eventTag);
            }
            return removed;
        }

        /// <summary>Nothing in the code calls this; how IMO terms split into primary and bilateral diagnoses isn't known here.</summary>
        public (List<ImoDiagnosisDto> primaries, List<ImoDiagnosisDto> bilaterals) CreatePrimaryBilateralList(IList<ImoTermDto> imoTermDtos)
        {
            throw new NotSupportedException("NoteBusinessObjectServer.CreatePrimaryBilateralList has no caller to define it.");
        }

        private static List<VisitDiagnosis> CurrentDiagnoses(Visit visit)
        {
            // Deleted diagnoses are left out, so the duplicate check and the renumbering both
            // ignore them.
            return visit.VisitDiagnosisVisit.Cast<VisitDiagnosis>().Where(vd => !vd.IsDelete).ToList();
        }

        /// <summary>Same ICD-10 code when the diagnosis has one, else the same ICD-9 code (case ignored).</summary>
        private static bool SameCode(VisitDiagnosis visitDx, DxDto dx)
        {
            // When the DTO has Code10 "E11.9", only Code10 is compared, whatever Code9 holds; a
            // DTO with neither code matches nothing, so it is never a duplicate and removes
            // nothing.
            return string.IsNullOrEmpty(dx.Code10)
                ? !string.IsNullOrEmpty(dx.Code9) && string.Equals(visitDx.Code9, dx.Code9, StringComparison.OrdinalIgnoreCase)
                : string.Equals(visitDx.Code10, dx.Code10, StringComparison.OrdinalIgnoreCase);
        }
    }
}
