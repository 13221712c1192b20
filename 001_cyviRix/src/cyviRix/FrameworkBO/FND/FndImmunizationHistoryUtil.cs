/*
 * Creates, updates, removes and reads a patient's immunization history rows through an
 * ObjectContext, and builds the lookups and DTOs that go with them. A create enters at
 * CreateHistory, which asks IsComboVaccine whether the type of vaccine maps to more than one
 * vaccine. Combos go through CreateCombo and CreateImmunizationHistory, which write one row and
 * clone it once for each other vaccine; everything else goes through CreateSingle. On both create
 * paths, unless the history type is Manual, a visit procedure is created first, and the row is
 * filled from the dto only when that succeeds. Rows of one combo are tied together only by equal
 * AdministeredDateTime and TypeofVaccineUid, which is how GetCommonHistory, UpdateHistory and
 * DeleteImmunizationHistory find the siblings to change together.
 */
using AppService.Core.Models.Defaults;
using AppService.Core.Models.FND.History;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Messages;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using AppService.Frameworks.Validation;
using cyviRix.Framework;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Extensions;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Holds no state of its own: each method works only on the ObjectContext, services and
    /// arguments passed to it.
    /// </summary>
    public class FndImmunizationHistoryUtil
    {        
        /// <summary>
        /// Routes a new entry by the result of IsComboVaccine. Td and Tdap return false there
        /// before any vaccine is collected, so they take the single path even when several vaccines
        /// map to them.
        /// </summary>
        public ImmunizationResultDetail CreateHistory(ObjectContext objContext, Guid patientId, ImmunizationHistoryDto dto, Guid? visitId, 
            CurrentUserDto userDto, List<Guid> restrictedVisits, IVisitProcedureService visitProcedureService)
        {
            // Passed by ref so IsComboVaccine can fill it with the vaccines mapped to the dto's
            // type of vaccine; CreateCombo then uses the same list to decide which cloned rows to
            // add.
            List<ListVaccine> comboList = new List<ListVaccine>();
            ImmunizationResultDetail result = new ImmunizationResultDetail();
            if (IsComboVaccine(objContext, dto, ref comboList))
            {
                result = CreateCombo(objContext, patientId, dto, visitId, comboList, userDto, restrictedVisits, visitProcedureService);
            }
            else
            {
                result = CreateSingle(objContext, patientId, dto, visitId, userDto, restrictedVisits, visitProcedureService);
            }
            return result;
        }
        /// <summary>
        /// Removes the chosen row together with every row of the patient that shares its exact
        /// administered time and type of vaccine. Rows created today whose visit is missing or not
        /// completed are deleted outright; every other active row is only marked inactive. Success
        /// is set true only after the sibling loop has run.
        /// </summary>
        public ImmunizationResultDetail DeleteImmunizationHistory(ObjectContext objContext, IAuditService auditService, Guid patientId, Guid? visitId, CurrentUserDto user,
            ImmunizationHistoryDeleteDto deleteDto)
        {
            ImmunizationResultDetail resultDetail = new ImmunizationResultDetail();
            Patient patient = objContext.GetObject<Patient>(patientId);
            cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist = objContext.GetObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>(deleteDto.ImmunizationHistoryId);
            if (immzHist != null)
            {
                // OverrideRemoval skips CanRemoveImmunization, so a row tied to a completed visit
                // is still processed, though the same-day and open-visit tests below still decide
                // between delete and inactivate.
                if (!deleteDto.OverrideRemoval)
                {
                    if (!CanRemoveImmunization(immzHist, visitId, out string failureMsg))
                    {
                        resultDetail.ErrorDescription = failureMsg;
                        resultDetail.Success = false;
                        return resultDetail;
                    }
                }
                if (patient.ImmunizationHistoryPatient != null  && patient.ImmunizationHistoryPatient.Count > 0)
                {
                    // The selected row is itself in this list. A combo entered as three vaccines
                    // at one time therefore yields three rows, which are handled one after
                    // another.
                    List<cyviRix.Prm.BusinessObject.ImmunizationHistory> tHist = patient.ImmunizationHistoryPatient.Where(x => x.AdministeredDateTime == immzHist.AdministeredDateTime && x.TypeofVaccineUid == immzHist.TypeofVaccineUid).ToList();
                    // Remembers the visit procedure last removed through a visit. A later sibling
                    // with the same VisitProcedureUid falls to the else branch and is deleted on
                    // its own, so a shared visit procedure is passed to VisitItemDelete once.
                    Guid visitProcUid = Guid.Empty;
                    var immzName = string.Empty;
                    // Each pass handles only tHist[0], and the RemoveAt(0) at the bottom is what
                    // shortens the list and ends the loop.
                    while (tHist.Count > 0)
                    {
                        // Detached rows are neither deleted nor marked inactive; they are just
                        // dropped from the list.
                        if (tHist[0].RowState != DataRowState.Detached)
                        {
                            bool removed = false;
                            // Hard delete needs a creation date equal to today's local date. A row
                            // created at 23:59 yesterday is only marked inactive today.
                            if (tHist[0].OriginCreateTime.Date == DateTime.Now.Date)
                            {
                                // This checks the row's own Visit, while CanRemoveImmunization
                                // looks at the visit reached through VisitProcedure.
                                if (tHist[0].Visit == null || (tHist[0].Visit != null && !tHist[0].Visit.IsCompleted))
                                { 
                                    // Kept for the audit text. When several siblings are deleted,
                                    // the name of the last one deleted is used.
                                    immzName = tHist[0].TypeofVaccineName;
                                    // Always deletes the item at index 0, so the loop ends only as
                                    // each Delete takes that item out of
                                    // ImmzCPIIImmunizationHistory.
                                    while (tHist[0].ImmzCPIIImmunizationHistory != null && tHist[0].ImmzCPIIImmunizationHistory.Count > 0)
                                    {
                                        tHist[0].ImmzCPIIImmunizationHistory[0].Delete();
                                    }
                                    // Goes through the visit only when the row has a visit and its
                                    // visit procedure differs from the one already removed. The
                                    // visit procedure is deleted before the history row, and both
                                    // use the current user's login and id.
                                    if (tHist[0].VisitProcedureUid != visitProcUid && tHist[0].VisitUid != Guid.Empty)
                                    {
                                        cyviRix.Prm.BusinessObject.Visit visit = new VisitFactory(objContext).FindObject(tHist[0].VisitUid);
                                        if (visit != null)
                                        {
                                            visitProcUid = tHist[0].VisitProcedureUid;
                                            visit.VisitItemDelete(tHist[0].VisitProcedure, user.Login, user.UserUid);
                                            visit.VisitItemDelete(tHist[0], user.Login, user.UserUid);
                                        }
                                    }
                                    else
                                    {
                                        tHist[0].Delete();
                                    }
                                    // An audit entry is written only when the caller flags the
                                    // immunization as printed in the last 24 hours. With a null
                                    // auditService nothing is written, and the row is still
                                    // removed.
                                    if (deleteDto.PrintedInLast24Hours)
                                    {
                                        // HTML in the reason is converted to plain text for the
                                        // audit. An empty or null reason gives an audit text
                                        // ending in "Reason: ".
                                        var reasonString = !string.IsNullOrEmpty(deleteDto.Reason) ? StringConverts.ConvertHtmlToText(deleteDto.Reason) : string.Empty;
                                        var auditString = @"Has been deleted from the patient's immunization history on " + NeoDate.Today.ToShortDateString() +
                                                          ". Reason: " + reasonString;
                                        auditService?.WriteAudit(objContext, null, user.UserUid, patientId, "user",
                                            string.Format("Immunization: ({0})", immzName) + " " + auditString,
                                            Environment.MachineName);
                                    }
                                    removed = true;
                                }
                            }
                            // Rows that were not deleted and are still active get the raw reason
                            // text in Notes, today's date as InactiveDate, and IsDelete set. Rows
                            // that already have an InactiveDate are left unchanged.
                            if (!removed && tHist[0].InactiveDate == null)
                            { 
                                tHist[0].Notes = deleteDto.Reason;
                                tHist[0].InactiveDate = NeoDate.Today;
                                tHist[0].IsDelete = true;
                            }
                        }
                        tHist.RemoveAt(0);
                    } // Done while there are items to delete
                    resultDetail.Success = true;
                }
            }
            else
            {
                // Reached when the id names no row in the context.
                resultDetail.ErrorDescription = @"Immunization history to be deleted was not found!";
                resultDetail.Success = false;
            }
            return resultDetail;
        }
        /// <summary>
        /// Returns whatever GetObject finds for the id, without checking which patient owns the
        /// row.
        /// </summary>
        public cyviRix.Prm.BusinessObject.ImmunizationHistory GetImmunizationHistory(ObjectContext objContext, Guid immzHistId)
        {
            cyviRix.Prm.BusinessObject.ImmunizationHistory hist = null;
            hist = objContext.GetObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>(immzHistId);
            return hist;
        }
        /// <summary>
        /// Runs the named fetch LoadCommonVaccines for one type of vaccine and returns the vaccine
        /// ids in fetch order. CreateImmunizationHistory takes the first id as its default vaccine.
        /// </summary>
        public List<Guid> GetVaccines(ObjectContext objContext, Guid typeofVaccineId)
        {
            List<Guid> list = new List<Guid>();
            IEntityObjectList<ListVaccine> vaccList = (IEntityObjectList<ListVaccine>)objContext.FetchEntityList("LoadCommonVaccines",
                                                                                              "@tovUid", typeofVaccineId);
            foreach (ListVaccine vacc in vaccList)
            {
                list.Add(vacc.VaccineUid);
            }
            return list;
        }
        /// <summary>
        /// For Guid.Empty, returns a dto with ProcedureId and TypeofVaccines left unset. Otherwise
        /// it lists only the relations whose type of vaccine is not inactive, as id and name pairs.
        /// </summary>
        public ProcedureTypeofVaccineDto GetProcedureTypeofVaccines(ObjectContext objectContext, Guid procedureId)
        {
            var dto = new ProcedureTypeofVaccineDto();
            if (procedureId != Guid.Empty)
            {
                dto.ProcedureId = procedureId;
                var relations = new RelProcedureTypeofVaccineFactory(objectContext).Find("TypeofVaccine.Inactive = 0 AND ProcedureUid = {0}", procedureId);
                var list = relations.Select(x => new TypeofVaccineBaseDto()
                {
                    TypeofVaccineId = x.TypeofVaccineUid,
                    TypeofVaccineName = x.TypeofVaccine.Name
                }).ToList();
                dto.TypeofVaccines = list;
            }
            return dto;
        }
        /// <summary>
        /// Builds one dto per relation of the type of vaccine, so a procedure linked twice appears
        /// twice.
        /// </summary>
        public List<ImmzProcedureDto> RelatedProcedureCodes(ListTypeofVaccine tov)
        {
            var list = new List<ImmzProcedureDto>();
            foreach(var relation in tov.RelProcedureTypeofVaccineTypeofVaccine)
            {
                list.Add(CreateProcedureDto(relation.Procedure));
            }
            return list;
        }
        /// <summary>
        /// Copies the procedure's code, id, short description and FDB_MEDID into a new dto.
        /// </summary>
        public ImmzProcedureDto CreateProcedureDto(ListProcedure procedure)
        {
            var dto = new ImmzProcedureDto();
            dto.Code = procedure.Code;
            dto.ProcedureId = procedure.ProcedureUid;
            dto.ShortDescription = procedure.ShortDescription;
            dto.MedId = procedure.FDB_MEDID;
            return dto;
        }
        /// <summary>
        /// The group starts with an empty HistoryRows list for the caller to fill with history
        /// dtos.
        /// </summary>
        public VaccineGroup CreateVaccineGroup(ObjectContext objContext, ListVaccine vaccine)
        {
            var group = new VaccineGroup();
            group.VaccineGroupName = vaccine.Name;
            group.VaccineId = vaccine.VaccineUid;
            group.HistoryRows = new List<ImmunizationHistoryDto>();
            return group;
        }
        /// <summary>
        /// Reads the first PracticeSettings record. DisplayHistVaccOldestToRecent true gives
        /// Ascending and false gives Descending; Ascending is also the value when that record is
        /// null.
        /// </summary>
        public SortDirection SortOrder(ObjectContext objContext)
        {
            SortDirection sortOrder = SortDirection.Ascending; //no practice settings record was found
            PracticeSettings practiceSettings = new PracticeSettingsFactory(objContext).FindAllObjects()[0];
            if (practiceSettings != null)
            {
                sortOrder = practiceSettings.DisplayHistVaccOldestToRecent ? SortDirection.Ascending : SortDirection.Descending;
            }
            return sortOrder;
        }
        /// <summary>
        /// Without strike-outs, only rows with no InactiveDate and IsDelete 0 are kept, so rows
        /// inactivated by DeleteImmunizationHistory are hidden. With strike-outs, any row with an
        /// administered time is kept. The result is sorted in place by AdministeredDateTime.
        /// </summary>
        public IEntityObjectList<cyviRix.Prm.BusinessObject.ImmunizationHistory> GetPatientHistory(cyviRix.Prm.BusinessObject.Patient patient, bool includeStrikeOuts, SortDirection sortDir)
        {
            IEntityObjectList<cyviRix.Prm.BusinessObject.ImmunizationHistory> list = null; 
            if (!includeStrikeOuts)
            {
                list = patient.ImmunizationHistoryPatient.Find("InactiveDate = null AND IsDelete = 0");
            }
            else
            {
                list = patient.ImmunizationHistoryPatient.Find("AdministeredDateTime != null");
            }
            list.Sort("AdministeredDateTime", sortDir);
            return list;
        }
        /// <summary>
        /// Picks the pediatric id when the patient's age in years is at or below maxPediatricAge
        /// and that id is not null; otherwise it picks the adult id if one is given. The query also
        /// filters on the matching age-group flag and Inactive 0, and the first match is returned.
        /// </summary>
        public ListVaccineAdmin GetVaccineAdmin(ObjectContext objContext, Patient patient, int maxPediatricAge, Guid? pediatricVaccAdminId, Guid? adultVaccAdminId)
        {
            ListVaccineAdmin vaccAdmin = null;
            ListVaccineAdminFactory factory = new ListVaccineAdminFactory(objContext);
            IEntityObjectList<ListVaccineAdmin> list = null;

            FetchSpecification fetchSpec = new FetchSpecification();
            DynamicQualifier qualifier = new DynamicQualifier();

            // In spite of its name, bGuidInvalid is true when at least one admin id is a non-empty
            // value and an id applies to the patient's age group. Only then is a query run;
            // otherwise the result is null.
            bool bGuidInvalid = IsGuidValid(pediatricVaccAdminId) || IsGuidValid(adultVaccAdminId);
            // With maxPediatricAge 18, a patient aged 18 uses the pediatric id and one aged 19 the
            // adult id. A child with a null pediatric id falls through to the adult branch.
            if (patient.Person.AgeInYears <= maxPediatricAge && pediatricVaccAdminId != null)
            {
                qualifier.AppendCondition("VaccineAdminUid", pediatricVaccAdminId);
                qualifier.AppendCondition("PediatricAgeGroup", 1);                
            }
            else if (adultVaccAdminId != null)
            {
                qualifier.AppendCondition("VaccineAdminUid", adultVaccAdminId);
                qualifier.AppendCondition("AdultAgeGroup", 1);
            }
            else
            {
                bGuidInvalid = false;
            }
            if (bGuidInvalid)
            {
                qualifier.AppendCondition("Inactive",0);
                fetchSpec.Qualifier = qualifier.Qualifer;
                list = factory.Find(fetchSpec);
            }
            
            // list stays null when no query ran, so the method returns null.
            if (list != null && list.Count > 0)
            {
                vaccAdmin = list[0];
            }
            return vaccAdmin;
        }
        
        /// <summary>
        /// Applies one dto to the given row and to every sibling sharing its administered time and
        /// type of vaccine. Success becomes true whenever the row exists, even if no sibling is
        /// updated; with a null or empty id, Success keeps its initial value.
        /// </summary>
        public ImmunizationResultDetail UpdateHistory(ObjectContext objContext, Guid patientId, Guid? visitId, ImmunizationHistoryDto immzDto)
        {
            ImmunizationResultDetail resultDetail = new ImmunizationResultDetail();
            resultDetail.ImmzHist = new List<cyviRix.Prm.BusinessObject.ImmunizationHistory>(); 
            if (IsGuidValid(immzDto.ImmunizationHistoryId))
            {                
                cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist = objContext.GetObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>(immzDto.ImmunizationHistoryId.Value);
                if (immzHist != null)
                {
                    // Runs first so any combo rows it adds to the patient's history are in place
                    // before GetCommonHistory looks for siblings.
                    PreprocessUpdateRequest(objContext, immzDto);
                    // Siblings are matched on the row's stored values before the dto changes
                    // AdministeredDateTime or TypeofVaccine. Reversing these steps would lose the
                    // siblings once the time or type is edited.
                    List<cyviRix.Prm.BusinessObject.ImmunizationHistory> commonHist = GetCommonHistory(objContext, patientId, immzHist);
                    if (commonHist.Count > 0)
                    {
                        foreach (cyviRix.Prm.BusinessObject.ImmunizationHistory hist in commonHist)
                        {
                            // The loop variable cannot be passed by ref, so each sibling is copied
                            // into immzHist first. ImmzHistDto is the same dto on every pass.
                            immzHist = hist;
                            SetImmunizationHistoryProperties(objContext, patientId, ref immzHist, immzDto, visitId, null);
                            resultDetail.ImmzHist.Add(immzHist);
                            resultDetail.ImmzHistDto = immzDto;
                        }
                    }                    
                    resultDetail.Success = true;
                }
            }
            return resultDetail;
        }
        /// <summary>
        /// Reverse of GetVaccines: runs the named fetch LoadCommonTypeofVaccines to list the types
        /// of vaccine linked to one vaccine.
        /// </summary>
        public List<ListTypeofVaccine> GetTypeofVaccineMappingsToVaccine(ObjectContext objContext, Guid vaccineId)
        {
            List<ListTypeofVaccine> list = new List<ListTypeofVaccine>();
            ListTypeofVaccineFactory tovFactory = new ListTypeofVaccineFactory(objContext);            
            list = tovFactory.FetchEntityList("LoadCommonTypeofVaccines", "vaccUid", vaccineId).ToList<ListTypeofVaccine>();
            return list;
        }
        /// <summary>
        /// Appends to comboList rather than replacing it, so entries already present count toward
        /// the result. A type mapping to three vaccines adds three and returns true. A type mapping
        /// to one returns false, with that vaccine in the list. A null dto or invalid type id adds
        /// nothing.
        /// </summary>
        public bool IsComboVaccine(ObjectContext objContext, ImmunizationHistoryDto immzDto, ref List<ListVaccine> comboList)
        {
            if (comboList == null)
            {
                comboList = new List<ListVaccine>();
            }
            if (immzDto != null && IsGuidValid(immzDto.TypeofVaccineId))
            {
                ListVaccineFactory vaccFactory = new ListVaccineFactory(objContext);
                IEntityObjectList<ListVaccine> tempList = vaccFactory.FetchEntityList("LoadCommonVaccines", "@tovUid", immzDto.TypeofVaccineId);
                if (tempList != null)
                { //When Td is entered it will always go under Td or Tdap
                    if (immzDto.TypeofVaccineId.Value == SystemGuid.ListTypeofVaccineUid_Td || 
                        immzDto.TypeofVaccineId.Value == SystemGuid.ListTypeofVaccineUid_Tdap)
                    { 
                        return false;
                    }
                    else
                    {
                        foreach (ListVaccine vacc in tempList)
                        {
                            comboList.Add(vacc);
                        }
                    }
                }                
            }
            return comboList.Count > 1;
        }
        /// <summary>
        /// Unlike IsComboVaccine, Td and Tdap are not excluded. Their early isCombo of true is
        /// overwritten by the count whenever the fetch returns a list, so it survives only when the
        /// fetch returns null.
        /// </summary>
        public List<ListVaccine> ComboRelated(ObjectContext objContext, ImmunizationHistoryDto immzDto, ref bool isCombo)
        {
            isCombo = false;
            var list = new List<ListVaccine>();
            if (immzDto != null && IsGuidValid(immzDto.TypeofVaccineId))
            {
                isCombo = (immzDto.TypeofVaccineId.Value == SystemGuid.ListTypeofVaccineUid_Td ||
                        immzDto.TypeofVaccineId.Value == SystemGuid.ListTypeofVaccineUid_Tdap );
                ListVaccineFactory vaccFactory = new ListVaccineFactory(objContext);                
                IEntityObjectList<ListVaccine> tempList = vaccFactory.FetchEntityList("LoadCommonVaccines", "@tovUid", immzDto.TypeofVaccineId);
                if (tempList != null)
                {
                    isCombo = tempList.Count > 1;
                    list.AddRange(tempList);
                }
            }
            return list;
        }
        /// <summary>
        /// Matches on exact AdministeredDateTime, including the time of day. It returns an empty
        /// list when the patient or row is missing or the row has no TypeofVaccine loaded.
        /// </summary>
        public List<cyviRix.Prm.BusinessObject.ImmunizationHistory> GetCommonHistory(ObjectContext objContext, Guid patientId, 
            cyviRix.Prm.BusinessObject.ImmunizationHistory immzHist)
        {
            List<cyviRix.Prm.BusinessObject.ImmunizationHistory> list = new List<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            cyviRix.Prm.BusinessObject.Patient patient = objContext.GetObject<cyviRix.Prm.BusinessObject.Patient>(patientId);
            if (patient != null && immzHist != null
                && immzHist.TypeofVaccine != null)
            {
                //Used main admin date time and typeofvaccineuid to match, previously hist id
                list = patient.ImmunizationHistoryPatient.Where(x => (x.AdministeredDateTime == immzHist.AdministeredDateTime
                    && x.TypeofVaccineUid == immzHist.TypeofVaccineUid)).ToList<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            }
            return list;
        }
        /// <summary>
        /// Compares dates through ToShortDateString on both sides, so the time of day is ignored.
        /// Entries at 09:00 and 15:00 on one day match. CreateImmunizationHistory uses this to
        /// refuse duplicates.
        /// </summary>
        public List<cyviRix.Prm.BusinessObject.ImmunizationHistory> GetCommonHistory(ObjectContext objContext, Guid patientId,
          DateTime? adminDateTime, Guid? typeofVaccineId)
        {
            List<cyviRix.Prm.BusinessObject.ImmunizationHistory> list = new List<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            cyviRix.Prm.BusinessObject.Patient patient = objContext.GetObject<cyviRix.Prm.BusinessObject.Patient>(patientId);
            if (patient != null && typeofVaccineId.HasValue && adminDateTime.HasValue) 
            {
                //Used main admin date time and typeofvaccineuid to match, previously hist id
                list = patient.ImmunizationHistoryPatient.Where(x => (x.AdministeredDateTime != null && x.AdministeredDateTime.ToShortDateString() == adminDateTime.Value.ToShortDateString()
                    && x.TypeofVaccineUid == typeofVaccineId)).ToList<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            }
            return list;
        }

        /// <summary>
        /// Acts only on Historical requests that carry no valid vaccine id. It expects
        /// dto.ImmunizationHistoryId to have a value. Any clones it makes go into the patient's
        /// history collection so UpdateHistory can then update them as siblings.
        /// </summary>
        private void PreprocessUpdateRequest(ObjectContext objContext, ImmunizationHistoryDto dto)
        {
            cyviRix.Prm.BusinessObject.Patient patient = objContext.GetObject<cyviRix.Prm.BusinessObject.Patient>(dto.PatientId);
            cyviRix.Prm.BusinessObject.ImmunizationHistory hist = objContext.GetObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>(dto.ImmunizationHistoryId.Value);
            ImmunizationHistoryTypes type = dto.HistoryType;
            if (type == ImmunizationHistoryTypes.Historical && !IsGuidValid(dto.VaccineId))
            {
                bool isCombo = false;
                var combos = ComboRelated(objContext, dto, ref isCombo);
                // If the row has no vaccine and the type maps to A, B and C, ownVaccineId is A. B
                // and C are cloned, and the row itself receives A in the else branch.
                Guid ownVaccineId = hist != null && hist.VaccineUid != Guid.Empty ? hist.VaccineUid : (combos.Count > 0 ? combos[0].VaccineUid : Guid.Empty);
                foreach (ListVaccine vacc in combos)
                {
                    if (isCombo && hist != null)
                    { //Should only be one when creating a combo vaccine history
                        // Every component other than the row's own (or the first one, when the
                        // row has none) is cloned. The existing row only gets a vaccine through
                        // the else branch, and only while it has none.
                        if(vacc.VaccineUid != ownVaccineId)
                        {                            
                            var newHist = (cyviRix.Prm.BusinessObject.ImmunizationHistory)hist.Clone();
                            newHist.VaccineUid = vacc.VaccineUid;
                            newHist.VaccineName = vacc.Name;
                            patient.ImmunizationHistoryPatient.Add(newHist);
                        }else if(hist.VaccineUid == Guid.Empty)
                        {
                            hist.VaccineUid = vacc.VaccineUid;
                            hist.VaccineName = vacc.Name;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Makes the row's contraindication children match dto.Contraindications and reports
        /// whether anything was written. With a null dto or null list nothing changes and it
        /// returns false. Example: stored {X, Y} and dto [X, new] give X updated at order 0, a new
        /// item at order 1, and Y deleted.
        /// </summary>
        private bool UpdateContraindications(ObjectContext objContext, ref cyviRix.Prm.BusinessObject.ImmunizationHistory hist, ImmunizationHistoryDto dto)
        {
            bool bUpdates = false;
            if (dto != null)
            {
                ImmzCPIIFactory fact = new ImmzCPIIFactory(objContext);
                // The stored children are read before the dto is applied; this list is what the
                // deletion pass compares against.
                IEntityObjectList<ImmzCPII> olist = fact.Find("ImmunizationHistoryUid={0}", hist.ImmunizationHistoryUid);
                Queue<cyviRix.Prm.BusinessObject.ImmzCPII> toDelContraList = new Queue<cyviRix.Prm.BusinessObject.ImmzCPII>();
                int i = 0;
                if (dto.Contraindications != null)
                {
                    foreach (ImmzCPIIDto cpii in dto.Contraindications)
                    {
                        cyviRix.Prm.BusinessObject.ImmzCPII contra = null;
                        // A missing or empty ImmzCPIIId means a new contraindication, created and
                        // attached to the row.
                        if (!IsGuidValid(cpii.ImmzCPIIId))
                        {
                            contra = objContext.CreateObject<cyviRix.Prm.BusinessObject.ImmzCPII>();
                            hist.ImmzCPIIImmunizationHistory.Add(contra);     
                        }
                        else
                        {
                            // When the id is not among the row's children, contra is null and the
                            // fields are skipped, though bUpdates is still set below.
                            contra = (cyviRix.Prm.BusinessObject.ImmzCPII)hist.ImmzCPIIImmunizationHistory.FindObject(cpii.ImmzCPIIId);
                        }
                        if (contra != null)
                        {
                            contra.EffectiveDate = cpii.EffectiveDate;
                            contra.ExpirationDate = cpii.ExpirationDate;                            
                            contra.ImmzContraindicationUid = cpii.ImmzContraindicationId;
                            // Optional ids are stored as Guid.Empty when absent, not as null.
                            contra.ImmzReactionUid = cpii.ImmzReactionId.HasValue ? cpii.ImmzReactionId.Value : Guid.Empty;
                            contra.ImmzEvidenceOfImmunityUid = cpii.ImmzEvidenceOfImmunityId.HasValue ? cpii.ImmzEvidenceOfImmunityId.Value : Guid.Empty;
                            contra.ImmzSpecialIndicationsUid = cpii.ImmzSpecialIndicationsId.HasValue ? cpii.ImmzSpecialIndicationsId.Value : Guid.Empty;
                            // Order follows the dto list and counts only items actually created or
                            // found, starting at 0.
                            contra.DisplayOrder = i++;
                        }
                        if (!bUpdates)
                        {
                            bUpdates = true;
                        }
                    }
                    foreach (cyviRix.Prm.BusinessObject.ImmzCPII contra in olist)
                    {
                        // Any stored child whose id is absent from the dto list is queued for
                        // deletion. Deletion waits until after the loop, so olist is not changed
                        // while it is being walked.
                        ImmzCPIIDto res = dto.Contraindications.Find(x => x.ImmzCPIIId == contra.ImmzCPIIUid);
                        if (res == null)
                        { 
                            toDelContraList.Enqueue(contra);
                        }
                    }
                    while (toDelContraList.Count > 0)
                    {
                        cyviRix.Prm.BusinessObject.ImmzCPII found = toDelContraList.Dequeue();
                        found.Delete();
                        if (!bUpdates)
                        {
                            bUpdates = true;
                        }
                    }
                }
            }
            return bUpdates;
        }
        /// <summary>
        /// Copies every dto field onto the row. List ids are resolved to objects and their names
        /// copied. A missing id yields a null object and a null name, and blank strings become
        /// null. The return value comes only from UpdateContraindications; the initial true is
        /// always overwritten.
        /// </summary>
        private bool SetImmunizationHistoryProperties(ObjectContext objContext, Guid patientId,
            ref cyviRix.Prm.BusinessObject.ImmunizationHistory hist, ImmunizationHistoryDto dto, Guid? visitId, Guid? visitProcedureId)
        {
            bool bUpdated = true;
            // A row that already has a vaccine keeps it, which is what lets combo siblings share
            // one dto. A row without one takes dto.VaccineId, which may be empty.
            ListVaccine vaccine = hist.Vaccine == null ? GetVaccine(objContext, dto.VaccineId) : hist.Vaccine;
            // Each Get helper returns null without a query when its id has no value, which clears
            // that field on the row.
            ListTypeofVaccine tov = GetTypeofVaccine(objContext, dto.TypeofVaccineId);
            ListVaccineRoute route = GetRoute(objContext, dto.VaccineRouteId);
            ListVaccineSite site = GetSite(objContext, dto.VaccineSiteId);
            ListVaccineFundingSource fundSource = GetFundingSource(objContext, dto.VaccineFundingSourceId);
            ListVFCEligibility vfcEligible = GetVFCEligibility(objContext, dto.VFCEligibilityId);
            ListVaccineMfr mfr = GetMfr(objContext, dto.VaccineMfrId);

            hist.PatientUid = patientId;
            hist.Vaccine = vaccine;
            hist.VaccineName = vaccine == null ? null : vaccine.Name;
            hist.TypeofVaccine = tov;
            hist.TypeofVaccineName = tov == null ? null : tov.Name;
            // A missing administered time clears the row's value instead of keeping the old one.
            hist.AdministeredDateTime = dto.AdministeredDateTime.HasValue ? (PrmDateTime)dto.AdministeredDateTime.Value : null;
            hist.VaccineSite = site;
            hist.VaccineDose = string.IsNullOrWhiteSpace(dto.VaccineDose) ? null : dto.VaccineDose;
            hist.VaccineUnits = string.IsNullOrWhiteSpace(dto.VaccineUnits) ? null : dto.VaccineUnits;
            hist.VaccineSiteName = site == null ? null : site.Name;
            hist.VaccineRoute = route;
            hist.VaccineRouteName = route == null ? null : route.Name;
            hist.VaccineFundingSource = fundSource;
            hist.VaccineFundingSourceName = fundSource == null ? null : fundSource.Name;
            hist.VFCEligibility = vfcEligible;
            hist.DateOnVIS = dto.DateOnVIS;
            hist.ExpirationDate = dto.ExpirationDate;
            hist.VaccineMfr = mfr;
            hist.VaccineLotNo = string.IsNullOrWhiteSpace(dto.VaccineLotNo) ? null : dto.VaccineLotNo;
            hist.DateVISGiven = dto.DateVISGiven;
            hist.Initials = string.IsNullOrWhiteSpace(dto.Initials) ? null : dto.Initials;
            hist.Notes = !string.IsNullOrEmpty(dto.Notes) ? StringConverts.ConvertHtmlToText(dto.Notes) : null;
            // No visit gives Guid.Empty, so an update without a visit detaches the row from its
            // visit.
            hist.VisitUid = visitId.HasValue ? visitId.Value : Guid.Empty;
            // An explicit visitProcedureId wins over the dto's. When neither is given,
            // VisitProcedureUid keeps its current value, which is what UpdateHistory relies on by
            // passing null.
            if (visitProcedureId.HasValue)
            {
                hist.VisitProcedureUid = visitProcedureId.Value;
            }
            else if (dto.VisitProcedure != null && dto.VisitProcedure.VisitProcedureId.HasValue)
            {
                hist.VisitProcedureUid = dto.VisitProcedure.VisitProcedureId.Value;
            }
            hist.ImmzHistorySourceUid = dto.ImmzHistorySourceId.HasValue ? dto.ImmzHistorySourceId.Value : Guid.Empty;
            hist.ImmzRefusalUid = dto.ImmzRefusalId.HasValue ? dto.ImmzRefusalId.Value : Guid.Empty;
            hist.ImmzCompletionUid = dto.ImmzCompletionId.HasValue ? dto.ImmzCompletionId.Value : Guid.Empty;
            hist.ImmzReactionUid = dto.ImmzReactionId.HasValue ? dto.ImmzReactionId.Value : Guid.Empty;
            // Set true for any refusal id that has a value, even Guid.Empty. The negation reason
            // below needs a non-empty id.
            hist.PatientRefused = dto.ImmzRefusalId.HasValue ? true : false;
            // A valid refusal on a Historical or Administered entry marks the linked visit
            // procedure with the system negation reason.
            if(hist.VisitProcedure != null && IsGuidValid(dto.ImmzRefusalId))
            {                
                if(dto.HistoryType == ImmunizationHistoryTypes.Historical || dto.HistoryType == ImmunizationHistoryTypes.Administered)
                {
                    hist.VisitProcedure.NegationReasonUid = SystemGuid.ProcedureNegationReasonUid;
                }
            }
            hist.NDC11 = dto.NDC11;            
            hist.VISCode = dto.VISCode;
            // A Historical entry marks its visit procedure as performed.
            if(dto.HistoryType == ImmunizationHistoryTypes.Historical)
            {
                if (hist.VisitProcedure != null && !hist.VisitProcedure.IsPerformed)
                {
                    hist.VisitProcedure.IsPerformed = true;
                }
            }
            // For an Administered entry on a visit, a refusal or a Refused completion replaces the
            // administered time set above with the visit date. This step must stay after that
            // assignment to take effect.
            if (visitId.HasValue && dto.HistoryType == ImmunizationHistoryTypes.Administered)
            {
                if(IsGuidValid(dto.ImmzRefusalId) || (dto.ImmzCompletionId.HasValue && 
                    (dto.ImmzCompletionId.HasValue && dto.ImmzCompletionId.Value == SystemGuid.ListImmzCompletion_Refused)))
                {
                    var visit = objContext.GetObject<Visit>(visitId.Value);
                    hist.AdministeredDateTime = visit.VisitDate;
                }
            }
            // Contraindications go last, and their result becomes the method's result.
            bUpdated = UpdateContraindications(objContext, ref hist, dto);
            return bUpdated;
        }
        /// <summary>
        /// A null patient gives an empty PatientInfo. A person without a gender gives a null
        /// Gender.
        /// </summary>
        public PatientInfo SetPatientInfo(Prm.BusinessObject.Patient patient)
        {
            PatientInfo patInfo = new PatientInfo();
            if (patient != null)
            {
                patInfo.FullName = patient.Person.FullName;
                patInfo.Age = patient.Person.Age;
                patInfo.Gender = patient.Person.Gender?.Name;
                patInfo.DOB = patient.Person.Birthdate;
            }
            return patInfo;
        }
        /// <summary>
        /// This and the following Get helpers return null without touching the store when the id
        /// has no value; otherwise they return the factory's FindObject result.
        /// </summary>
        public ListVaccineRoute GetRoute(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListVaccineRoute route = new ListVaccineRouteFactory(objContext).FindObject(id.Value);
                return route;
            }
            return null;
        }
        public ListVaccineSite GetSite(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListVaccineSite site = new ListVaccineSiteFactory(objContext).FindObject(id);
                return site;
            }
            return null;
        }
        public ListVaccineFundingSource GetFundingSource(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListVaccineFundingSource fundingSource = new ListVaccineFundingSourceFactory(objContext).FindObject(id);
                return fundingSource;
            }
            return null;
        }
        public ListVFCEligibility GetVFCEligibility(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListVFCEligibility eligibility = new ListVFCEligibilityFactory(objContext).FindObject(id);
                return eligibility;
            }
            return null;
        }
        public ListVaccineMfr GetMfr(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListVaccineMfr mfr = new ListVaccineMfrFactory(objContext).FindObject(id);
                return mfr;
            }
            return null;
        }
        public ListVaccine GetVaccine(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListVaccine vacc = new ListVaccineFactory(objContext).FindObject(id);
                return vacc;
            }
            return null;
        }
        public ListTypeofVaccine GetTypeofVaccine(ObjectContext objContext, Guid? id)
        {
            if (id.HasValue)
            {
                ListTypeofVaccine tov = new ListTypeofVaccineFactory(objContext).FindObject(id);
                return tov;
            }
            return null;
        }
        /// <summary>
        /// Returns null unless a visit with a service site and a non-empty type of vaccine are
        /// given and a default exists for that site and type. The values of the first matching
        /// default are then copied into a new dto.
        /// </summary>
        public ImmunizationDefaultsDto GetImmunizationDefaults(ObjectContext objContext, Guid typeofVaccineId, cyviRix.Prm.BusinessObject.Visit visit)
        {
            ImmunizationDefaultsDto dto = null;
            if (visit != null && typeofVaccineId != Guid.Empty && visit.ServiceSite != null)
            {
                var fac = new RelServiceSiteTypeofVaccineDefaultFactory(objContext);
                var relation = (RelServiceSiteTypeofVaccineDefault)fac.FindFirst("ServiceSiteUid = {0} and TypeofVaccineDefault.TypeofVaccineUid = {1}",
                  visit.ServiceSiteUid, typeofVaccineId);
                if (relation != null)
                {
                    dto = new ImmunizationDefaultsDto();
                    dto.DateOnVIS = relation.TypeofVaccineDefault.DateOnVIS;
                    dto.ExpirationDate = relation.TypeofVaccineDefault.ExpirationDate;
                    dto.TypeofVaccineDefaultUid = relation.TypeofVaccineDefault.TypeofVaccineDefaultUid;
                    dto.TypeofVaccineId = relation.TypeofVaccineDefault.TypeofVaccineUid;
                    dto.VaccineDose = relation.TypeofVaccineDefault.VaccineDose;
                    dto.VaccineFundingSourceId = relation.TypeofVaccineDefault.VaccineFundingSourceUid;
                    dto.VaccineLotNo = relation.TypeofVaccineDefault.VaccineLotNo;
                    dto.VaccineMfrId = relation.TypeofVaccineDefault.VaccineMfrUid;
                    dto.VaccineRouteId = relation.TypeofVaccineDefault.VaccineRouteUid;
                    dto.VaccineSiteId = relation.TypeofVaccineDefault.VaccineSiteUid;
                    dto.VaccineUnits = relation.TypeofVaccineDefault.VaccineUnits;
                    dto.VFCEligibilityId = relation.TypeofVaccineDefault.VFCEligibilityUid;
                }
            }
            return dto;
        }
        /// <summary>
        /// Builds a visit procedure for an immunization dto. It needs dto.VisitProcedure with a
        /// procedure id and a VaccineId with a value. Validation runs with performed true and
        /// duplicates off. Creation marks the procedure performed only for Historical entries, and
        /// the vaccine list passed on holds just dto.VaccineId.
        /// </summary>
        public CommandResult<cyviRix.FrameworkBO.FNC.CreatedVisitProcedure> CreateVisitProcedure(ObjectContext objContext, Guid visitId, IEnumerable<Guid> restrictedVisitUids, CurrentUserDto userdto, ImmunizationHistoryDto immzDto, IVisitProcedureService visitProcedureService)
        {
            cyviRix.Prm.BusinessObject.Visit visit = objContext.GetObject<cyviRix.Prm.BusinessObject.Visit>(visitId);
            ListProcedure procedure = immzDto.VisitProcedure != null ? objContext.GetObject<ListProcedure>(immzDto.VisitProcedure.Procedure.ProcedureId.Value) : null;
            if (procedure != null)
            {
                // Procedure notes are not copied into the new visit procedure.
                CurrentUserSettingsDto settSetting = new CurrentUserSettingsDto() { IsCopyProcedureNotes = false };                
                ProcedureDto procedureDto = visitProcedureService.ConvertToDto(procedure);
                var result = IsCreateAllowed(procedureDto, visit, true, false, visitProcedureService);
                if (result.IsValid)
                { 
                    var vaccineIds = new List<Guid>();
                    // On the combo path, CreateImmunizationHistory fills dto.VaccineId before this
                    // call, so the value is present there.
                    vaccineIds.Add(immzDto.VaccineId.Value);
                    var commandResult = CreateVisitProcedure(objContext, visit, Guid.Empty,
                        procedure, Guid.Empty, immzDto.HistoryType == ImmunizationHistoryTypes.Historical ? true : false, userdto.Login,
                        userdto.UserUid, settSetting, vaccineIds, restrictedVisitUids, visitProcedureService,
                        false);
                    return commandResult;
                }
                // Reports the first validation error, or a generic message when the result lists
                // none.
                return CommandResult.Failure<cyviRix.FrameworkBO.FNC.CreatedVisitProcedure>(result.Errors.Count > 0 ? result.Errors[0].ToString() : "Failed validation for Visit Procedure!");
            }
            return CommandResult.Failure<cyviRix.FrameworkBO.FNC.CreatedVisitProcedure>("Procedure is required to create a visit procedure!");
        }

        /// <summary>
        /// Creates the row before any visit procedure work. When that work fails, the row is still
        /// returned in ImmzHist, unfilled, with Success false. For any type other than Manual,
        /// visitId must have a value.
        /// </summary>
        private ImmunizationResultDetail CreateSingle(ObjectContext objContext, Guid patientId,
            ImmunizationHistoryDto dto, Guid? visitId, CurrentUserDto userDto, List<Guid> restrictedVisits, IVisitProcedureService visitProcedureService)
        {
            Guid? visitProcedureId = null;
            ImmunizationResultDetail resultDetail = new ImmunizationResultDetail();
            cyviRix.Prm.BusinessObject.ImmunizationHistory hist = objContext.CreateObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            hist.OriginCreateTime = DateTime.Now;
            // The new row's id is written back into the caller's dto so the caller can locate it.
            dto.ImmunizationHistoryId = hist.ImmunizationHistoryUid;
            resultDetail.Success = true;
            if (dto.HistoryType != ImmunizationHistoryTypes.Manual)
            {
                var commandResult = CreateVisitProcedure(objContext, visitId.Value, restrictedVisits, userDto, dto, visitProcedureService);
                if (commandResult != null && commandResult.IsSuccess) { 
                    resultDetail.Success = commandResult.IsSuccess;
                    visitProcedureId = commandResult.Result.VisitProcedure.VisitProcedureUid;
                }
                else
                {
                    // Uses the first validation error as the description.
                    resultDetail.ErrorDescription = commandResult.ValidationResult.Errors[0].ErrorMessage;
                    resultDetail.Success = commandResult.IsSuccess;
                }
            }
            if (resultDetail.Success)
            {
                SetImmunizationHistoryProperties(objContext, patientId, ref hist, dto, visitId, visitProcedureId);
            }
            resultDetail.ImmzHist = new List<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            resultDetail.ImmzHist.Add(hist);
            resultDetail.ImmzHistDto = dto;
            return resultDetail;
        }
        /// <summary>
        /// Needs a type of vaccine id; without one it returns Success false with an empty list. The
        /// first row comes from CreateImmunizationHistory, and each other vaccine in vaccineList
        /// gets a Clone of it with only VaccineUid and VaccineName replaced. For vaccines A, B and
        /// C with the first row on A, ImmzHist ends with three rows.
        /// </summary>
        public ImmunizationResultDetail CreateCombo(ObjectContext objContext, Guid patientId,
            ImmunizationHistoryDto dto, Guid? visitId, List<ListVaccine> vaccineList, CurrentUserDto userDto, 
            List<Guid> restrictedVisits, IVisitProcedureService visitProcedureService)
        {
            ImmunizationResultDetail resultDetail = new ImmunizationResultDetail();
            resultDetail.Success = false;
            resultDetail.ImmzHist = new List<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            resultDetail.ImmzHistDto = dto;
            if (dto.TypeofVaccineId.HasValue)
            {
                // Replaces the whole result, so the list and dto set above are lost. On failure
                // ImmzHist is whatever CreateImmunizationHistory left, which may be null.
                resultDetail = CreateImmunizationHistory(objContext, patientId, dto, visitId, userDto, restrictedVisits, visitProcedureService);
                if (resultDetail.Success)
                {
                    resultDetail.ImmzHistDto = dto;
                    cyviRix.Prm.BusinessObject.ImmunizationHistory comboHist = null;
                    if (resultDetail.ImmzHist != null && resultDetail.ImmzHist.Count > 0)
                    {
                        comboHist = resultDetail.ImmzHist[0];
                        foreach (ListVaccine vacc in vaccineList)
                        {
                            if (comboHist != null && vacc.VaccineUid != comboHist.VaccineUid)
                            { //Create records for all vaccines with the exception of the first one already created in CreateImmunizationHistory()
                                cyviRix.Prm.BusinessObject.ImmunizationHistory hist = (cyviRix.Prm.BusinessObject.ImmunizationHistory)comboHist.Clone();
                                hist.VaccineUid = vacc.VaccineUid;
                                hist.VaccineName = vacc.Name;
                                // The clones are added here only to ImmzHist.
                                resultDetail.ImmzHist.Add(hist);
                            }
                        }
                    }                                            
                }
            }
            return resultDetail;
        }
        /// <summary>
        /// Chooses the vaccine, refuses a second entry for the same calendar date and type, then
        /// creates and fills one row. A refused request returns before any row is created.
        /// </summary>
        private ImmunizationResultDetail CreateImmunizationHistory(ObjectContext objContext, Guid patientId,
            ImmunizationHistoryDto dto, Guid? visitId, CurrentUserDto userDto, List<Guid> restrictedVisits, IVisitProcedureService visitProcedureService)
        {
            ImmunizationResultDetail resultDetail = new ImmunizationResultDetail();
            resultDetail.Success = false;

            ListVaccine vacc = null;
            Guid? visitProcedureId = null;           
            cyviRix.Prm.BusinessObject.ImmunizationHistory hist = null;
            List<cyviRix.Prm.BusinessObject.ImmunizationHistory> commonHistList;
            // With no valid vaccine id, the first vaccine mapped to the type is used. When none is
            // mapped, the request fails.
            if (!IsGuidValid(dto.VaccineId))
            {
                List<Guid> vaccIdsList = GetVaccines(objContext, dto.TypeofVaccineId.Value);
                if (vaccIdsList.Count > 0)
                {
                    vacc = GetVaccine(objContext, vaccIdsList[0]);
                }
                else
                {
                    resultDetail.ErrorDescription = "Unable to find vaccine based on typeofvaccine";
                    resultDetail.Success = false;
                    return resultDetail;
                }
            }
            else
            {
                vacc = GetVaccine(objContext, dto.VaccineId.Value);
            }
            // The duplicate check ignores time of day, so a second entry on the same date for the
            // same type is refused.
            commonHistList = GetCommonHistory(objContext, patientId, dto.AdministeredDateTime, dto.TypeofVaccineId);
            if (commonHistList != null && commonHistList.Count > 0)
            {
                resultDetail.ErrorDescription = "Unable to create duplicate history!";
                resultDetail.Success = false;
                return resultDetail;
            }
            hist = objContext.CreateObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
            hist.OriginCreateTime = DateTime.Now;            
            hist.VaccineUid = vacc.VaccineUid;
            hist.VaccineName = vacc.Name;
            // Only a missing VaccineId is filled in, so CreateVisitProcedure can read its value; a
            // Guid.Empty value is left as it is.
            if(!dto.VaccineId.HasValue)
            {
                dto.VaccineId = vacc.VaccineUid;
            }
            resultDetail.Success = true;
            if (dto.HistoryType != ImmunizationHistoryTypes.Manual)
            {
                var commandResult = CreateVisitProcedure(objContext, visitId.Value, restrictedVisits, userDto, dto, visitProcedureService);
                if (commandResult != null && commandResult.IsSuccess)
                {
                    resultDetail.Success = commandResult.IsSuccess;
                    visitProcedureId = commandResult.Result.VisitProcedure.VisitProcedureUid;
                }
                else
                {
                    resultDetail.ErrorDescription = commandResult.ValidationResult.Errors[0].ErrorMessage;
                    resultDetail.Success = false;
                }
            }
            if (resultDetail.Success)
            {
                SetImmunizationHistoryProperties(objContext, patientId, ref hist, dto, visitId, visitProcedureId);
                // ImmzHist is created only on success, which is why CreateCombo checks it for
                // null.
                resultDetail.ImmzHist = new List<cyviRix.Prm.BusinessObject.ImmunizationHistory>();
                resultDetail.ImmzHist.Add(hist);
            }
            return resultDetail;
        }
        /// <summary>
        /// Wraps the procedure and flags into a validation request and returns the service's
        /// verdict.
        /// </summary>
        public ValidationResults IsCreateAllowed(ProcedureDto procedureDto, cyviRix.Prm.BusinessObject.Visit visit, bool isServicePerformed, bool allowDuplicates, IVisitProcedureService visitProcedureService)
        {
            VisitProcedureCreateValidationRequestDto requestDto = new VisitProcedureCreateValidationRequestDto()
            {
                Procedure = procedureDto,
                IsAllowDuplicates = allowDuplicates,
                IsServicePerformed = isServicePerformed
            };
            return visitProcedureService.IsCreateAllowed(visit, requestDto);
        }
        /// <summary>
        /// Builds the create request for the service. restrictedVisitUids is materialized once with
        /// ToList, so it must not be null. The provider's AutoLinkDxCpt setting is copied from the
        /// visit. The patient-procedure history merge data is fetched from the service and attached
        /// last.
        /// </summary>
        public VisitProcedureCreateRequestDto CreateVisitProcedureCreationRequest(ObjectContext objectContext, cyviRix.Prm.BusinessObject.Visit visit, ListProcedure procedure, Guid panelUid, bool isServicePerformed, bool allowDuplicates, IEnumerable<Guid> restrictedVisitUids, IEnumerable<Guid> vaccineUids, IVisitProcedureService visitProcedureService)
        {
            ProcedureDto procedureDto = visitProcedureService.ConvertToDto(procedure);            
            IEnumerable<Guid> restrictedVisitIds = restrictedVisitUids.ToList();
            var createDto = new VisitProcedureCreateDto
            {                
                IsAllowDuplicates = allowDuplicates,
                IsAutoLinkDxCpt = visit.Provider.AutoLinkDxCpt,
                IsCopyProcedureNotes = false,
                IsPerformed = isServicePerformed,
                ProcedurePanelId = panelUid,
                ProcedureName = procedure.Name, 
                ProcedureId = procedureDto.ProcedureId,
                RestrictedVisitIds = restrictedVisitIds,
                TypeOfVaccines = vaccineUids
            };
            var requestDto = new VisitProcedureCreateRequestDto
            {
                CreateDto = createDto,
                Procedure = procedureDto
            };
            PatientProcedureHistoryMergeDto patientProcedureHistoryMergeDto = visitProcedureService.MergeHistoryRequiredOnAddPatientProcedure(objectContext, visit, procedure.ProcedureUid, isServicePerformed, restrictedVisitIds.ToList());
            requestDto.CreateDto.PatientProcedureHistoryMergeDto = patientProcedureHistoryMergeDto;

            return requestDto;
        }
        /// <summary>
        /// Builds the request, wraps the login and user id in a CurrentUserDto, and returns the
        /// inner Result of the service's create call.
        /// </summary>
        public CommandResult<cyviRix.FrameworkBO.FNC.CreatedVisitProcedure> CreateVisitProcedure(ObjectContext objectContext, cyviRix.Prm.BusinessObject.Visit visit, Guid procedureCategoryUid, ListProcedure procedure, Guid panelUid, bool isServicePerformed,
            string login, Guid userUid, CurrentUserSettingsDto currentUserSettingsDto, IEnumerable<Guid> vaccineUids, IEnumerable<Guid> restrictedVisitUids, IVisitProcedureService visitProcedureService, bool allowDuplicates = false)
        {
            var requestDto = CreateVisitProcedureCreationRequest(objectContext, visit, procedure, panelUid, isServicePerformed, allowDuplicates, restrictedVisitUids,
                vaccineUids, visitProcedureService);
            CurrentUserDto currentUserDto = new CurrentUserDto
            {
                Login = login,
                UserUid = userUid
            };
            var resultDto = visitProcedureService.CreateVisitProcedure(objectContext, currentUserDto, currentUserSettingsDto, visit, requestDto);
            return resultDto.Result;
        }
        /// <summary>
        /// False for null and for Guid.Empty, true for any other value.
        /// </summary>
        public bool IsGuidValid(Guid? id)
        {
            return (id.HasValue && id != Guid.Empty);
        }

        /// <summary>
        /// Loads the row with its VisitProcedure.Visit path before applying the rules of the other
        /// overload.
        /// </summary>
        public bool CanRemoveImmunization(ObjectContext context, Guid immunizationHistoryId, Guid? currentVisitId, out string failureMsg)
        {
            var hist = context.GetObject<cyviRix.Prm.BusinessObject.ImmunizationHistory>(immunizationHistoryId, "VisitProcedure.Visit");
            return CanRemoveImmunization(hist, currentVisitId, out failureMsg);
        }
        /// <summary>
        /// A null row cannot be removed. A row whose visit procedure has no visit, or an open one,
        /// can. For a completed visit, removal is refused when another visit is current, or when no
        /// visit is current and the completed visit has superbill visits. Otherwise, that is from
        /// the same visit or with no superbill, removal is allowed.
        /// </summary>
        public bool CanRemoveImmunization(cyviRix.Prm.BusinessObject.ImmunizationHistory hist, Guid? currentVisitId, out string failureMsg)
        {
            if (hist == null)
            {
                failureMsg = "Invalid history item";
                return false;
            }

            var visitProc = hist.VisitProcedure;
            var visitProcVisit = visitProc?.Visit;
            // Built only on the refusal paths, where visitProcVisit is non-null and so visitProc
            // is too.
            string CompletedVisitMsg() =>
                "The entry was created from a completed visit on " + visitProcVisit.VisitDate.ToShortDateString() +
                    ". Remove the SP (" + visitProc.Code + ") from within the visit note to remove this immunization.";

            if (visitProcVisit == null || !visitProcVisit.IsCompleted)
            {
                failureMsg = null;
                return true;
            }
            if (currentVisitId.HasValue && currentVisitId.Value != visitProcVisit.VisitUid)
            {
                failureMsg = CompletedVisitMsg();
                return false;
            }
            if (!currentVisitId.HasValue && visitProcVisit.SuperbillVisit.Count > 0)
            {
                failureMsg = CompletedVisitMsg();
                return false;
            }
            failureMsg = null;
            return true;
        }
    }
}
