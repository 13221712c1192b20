/*
 * Builds the XML sections for a patient's current medications, address history and implantable
 * device history, and holds the cached checks that decide which history sections get rendered.
 * Each Get method first asks its matching Needs method and returns at once when the section was
 * not requested. Each Needs method reads a cached answer from the shared Needs dictionary. If
 * requestedFields is null it returns true without caching; otherwise it tests requestedFields for
 * particular names and stores the answer. Output goes through the shared writer, FormatElement and
 * _historyFormatter, driven by shared fields such as patientUid, objectContext, withinVisit and
 * asOfDate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Neo.Core;
using Neo.Core.Util;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util;
using System.Linq;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class HistoryContentSource : ContentSourceBase
    {
        #region Private members

        /// <summary>
        /// Uses a MedicationSIG given a specific date to determine whether to add a medication to the current med list.
        /// </summary>
        /// <param name="compareDate">Business object date to compare for discontinuations or inactivations (or end/NULL date) or suspensions (or hold/NULL date)</param>
        void GetCurrentMedicationInfo(DateTime compareDate)
        {

            // Skips the whole section, writing nothing, when current medications are not among the
            // requested fields.
            if (!NeedsCurrentMeds())
                return;

            // Reused below: its Length is reset to zero before cm is concatenated into it.
            StringBuilder outString = new StringBuilder("");
            // cm holds the full formatted entries and cms the short medication-only entries. In
            // the flat branch both get one entry per listed medication, so they stay
            // index-aligned. In the grouped branch cm also receives the group label lines, so the
            // two lists differ in length there.
            ArrayList cm = new ArrayList();
            ArrayList cms = new ArrayList();
            List<string> attrs = new List<string>();
            attrs.Add("CurrentMedUid");
            attrs.Add(patientUid.ToString());
            // Starts at MinValue so the first listed medication's LastModifiedDate always wins the
            // later comparison; it ends as the latest modification date among listed medications.
            DateTime changeDate = DateTime.MinValue;
            List<int> indents = new List<int>();

            // With no options, or options whose medication filter uid is empty, a flat unsorted
            // list is built. Otherwise medications are sorted and grouped through
            // PatientMedicationHxSortCollection.
            if (rpnOptions == null || rpnOptions.MedicationHxFilterUid == Guid.Empty)
            {
                if (currentMeds.Count > 0)
                {
                    foreach (RelPatientMedication currentMed in currentMeds)
                    {
                        MedicationSIG medSIG = currentMed.MedicationSIG;
                        RelVisitMedication relVisitMed = currentMed.RelVisitMedication;
                        // A medication without a SIG is skipped. One entered from a struck-out
                        // visit is kept only when the options exist and ask to show struck-out
                        // visits; one with no EnteredFromVisit always passes this check.
                        if (medSIG != null && (currentMed.EnteredFromVisit == null || currentMed.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut || (rpnOptions != null && rpnOptions.ShowStruckOutVisits)))
                        {
                            // Status is evaluated at compareDate, so the same medication can be
                            // listed for one date and dropped for another.
                            MedicationStatus status = medSIG.GetMedicationStatus(compareDate);

                            // Only Active, Inactive and Suspended medications reach the list here.
                            // Any other status from GetMedicationStatus drops the medication from
                            // the flat list.
                            if (status == MedicationStatus.Active || status == MedicationStatus.Inactive || status == MedicationStatus.Suspended)
                            {

                                // The full text flags suspension from the status computed above.
                                // The second call further down, with the fourth and sixth flags
                                // reversed, produces the medication-only text that goes into cms.
                                string medSig = FormatMedication(medSIG, relVisitMed, (status == MedicationStatus.Suspended), true, currentMed.Notes, false);
                                // An empty formatted result drops the medication from both lists,
                                // which keeps cm and cms aligned.
                                if (medSig.Length > 0)
                                {
                                    string medOnly = FormatMedication(medSIG, relVisitMed, currentMed.IsDeletedDrug(), false, currentMed.Notes, true);
                                    // Keeps the newest modification date among medications that
                                    // were actually listed.
                                    DateTime modDate = currentMed.LastModifiedDate;
                                    if (modDate.CompareTo(changeDate) > 0)
                                        changeDate = currentMed.LastModifiedDate;

                                    // Medications entered from a private visit get privateBanner
                                    // prepended in both the full and short lists.
                                    if (currentMed.EnteredFromVisit != null && currentMed.EnteredFromVisit.VisitTypeUid == SystemGuid.VisitType_Private)
                                    {
                                        cm.Add(privateBanner + medSig);
                                        cms.Add(privateBanner + medOnly);
                                    }
                                    else
                                    {
                                        cm.Add(medSig);
                                        cms.Add(medOnly);
                                    }
                                }

                            }
                        }
                    }
                }
                // MinValue means no "no medications" date is set. In this flat branch the note is
                // added only when no medication made it into the list.
                if (activeDateNoMeds != DateTime.MinValue)
                {
                    if (cm.Count == 0)
                    {
                        cm.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
                        cms.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
                    }
                }
            }
            else
            {
                //handling sorting and grouping

                PatientMedicationHxSortCriteria medCritera = new PatientMedicationHxSortCriteria(rpnOptions == null ? Guid.Empty : rpnOptions.MedicationHxFilterUid, objectContext);
                // The collection takes compareDate, the three sort group keys and the active and
                // maintenance filters from the criteria that were loaded for the filter uid.
                PatientMedicationHxSortCollection medCollection = new PatientMedicationHxSortCollection(compareDate, medCritera.SortGroup0, medCritera.SortGroup1, medCritera.SortGroup2, medCritera.FilterActive, medCritera.FilterMaintenance);

                // Drug class data is preloaded for every current medication before any are added,
                // including ones the filter below rejects.
                medCollection.PreLoadDrugClass(currentMeds);

                foreach (RelPatientMedication currentMed in currentMeds)
                {
                    if (currentMed.EnteredFromVisit == null || currentMed.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut || (rpnOptions != null && rpnOptions.ShowStruckOutVisits))
                    {
                        // This branch filters by IsActiveDrug at compareDate instead of the
                        // Active/Inactive/Suspended status test used in the flat branch.
                        if (currentMed.IsActiveDrug(compareDate))
                        {
                            medCollection.Add(currentMed);
                        }
                    }

                }

                //add grouping headers
                string oldMedHx = "";
                // Groups are ordered with a PatientMedicationHxSortGroup instance used as the
                // comparer before headers and medications are emitted.
                medCollection.drugGroup.Sort(new PatientMedicationHxSortGroup());
                int maxIndent = 0;
                foreach (PatientMedicationHxSortGroup medGroup in medCollection.drugGroup)
                {
                    // Reset for each group, so after the loop maxIndent holds only the value
                    // computed for the last group.
                    maxIndent = 0;
                    bool groupLabelPrinted = false;

                    if (medCollection.PrintGroupLabels)
                    {
                        // Receives the previous group's path, which is empty for the first group;
                        // every item returned is added to cm as a label line with its own indent
                        // level.
                        var pathParts = medCollection.getPaths(medGroup, oldMedHx);
                        foreach (PatientMedicationHxSortItem searchGroup in pathParts)
                        {
                            groupLabelPrinted = true;
                            cm.Add(searchGroup.group);
                            indents.Add(searchGroup.indentIndex);
                            if (searchGroup.indentIndex > maxIndent)
                                maxIndent = searchGroup.indentIndex;
                        }
                    }

                    // Remembered so the next group's getPaths call can be given this group's path.
                    oldMedHx = medGroup.path;


                    // Medications sit one level below the deepest label printed for this group.
                    // For example, labels at levels 0 and 1 put the medications at 2; if no label
                    // was printed, they stay at 0.
                    if (groupLabelPrinted)
                        maxIndent++;
                    foreach (RelPatientMedication currentMed in medGroup.patientMedicationList)
                    {
                        MedicationSIG medSIG = currentMed.MedicationSIG;
                        RelVisitMedication relVisitMed = currentMed.RelVisitMedication;

                        if (medSIG != null && (currentMed.EnteredFromVisit == null || currentMed.EnteredFromVisit.VisitTypeUid != SystemGuid.VisitType_StrikeOut || (rpnOptions != null && rpnOptions.ShowStruckOutVisits)))
                        {
                            // The status is used here only to mark suspension in the text, because
                            // inclusion was already decided by IsActiveDrug when the collection
                            // was filled.
                            MedicationStatus status = medSIG.GetMedicationStatus(compareDate);

                            string medSig = FormatMedication(medSIG, relVisitMed, (status == MedicationStatus.Suspended), true, currentMed.Notes, false);
                            if (0 < medSig.Length)
                            {
                                string medOnly = FormatMedication(medSIG, relVisitMed, (status == MedicationStatus.Suspended), false, currentMed.Notes, true);
                                DateTime modDate = currentMed.LastModifiedDate;
                                if (modDate.CompareTo(changeDate) > 0)
                                    changeDate = currentMed.LastModifiedDate;

                                if (currentMed.EnteredFromVisit != null && currentMed.EnteredFromVisit.VisitTypeUid == SystemGuid.VisitType_Private)
                                {
                                    cm.Add(privateBanner + medSig);
                                    cms.Add(privateBanner + medOnly);
                                }
                                else
                                {
                                    cm.Add(medSig);
                                    cms.Add(medOnly);
                                }
                                // One indent entry is recorded per medication line, after the
                                // label indents for its group.
                                indents.Add(maxIndent);
                            }
                        }
                    }
                }

                // Only the last group's indent is checked, because maxIndent is reset for every
                // group.
                if (maxIndent > 0)
                {
                    attrs.Add("MaxOffset");
                    attrs.Add(maxIndent.ToString());
                }

                // Unlike the flat branch, the grouped branch appends the note even when
                // medications were listed.
                if (activeDateNoMeds != DateTime.MinValue)
                {
                    cm.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
                    cms.Add("Patient indicated no medications as of " + activeDateNoMeds.ToShortDateString());
                }

            }

            // FormattedText is the entries joined with no separator, group labels included.
            // FormattedList carries the same entries separated by newlines.
            if (cm.Count > 0)
            {
                outString.Length = 0;
                for (int j = 0; j < cm.Count; j++)
                {
                    outString.Append(cm[j]);
                }
                attrs.Add("ChangeDate");
                // changeDate is converted to UTC and then shifted by the daylight-saving or the
                // normal offset, depending on whether it falls in daylight saving time in
                // localTimeZone.
                if (localTimeZone.IsDaylightSavingTime(changeDate))
                    attrs.Add(changeDate.ToUniversalTime().AddHours(daylightSavingsHoursOffset).ToString(dateFormatNumbersTime));
                else
                    attrs.Add(changeDate.ToUniversalTime().AddHours(normalHoursOffset).ToString(dateFormatNumbersTime));
                // The element name is Prefix plus the field name; every WriteStartElement here is
                // paired with WriteEndElement, so the writer's nesting stays balanced.
                writer.WriteStartElement(Prefix + FieldNames.CurrentMedication.ToString());
                FormatElement(HistoryContentSource.FieldNames.FormattedText.ToString(), outString.ToString(), false, false);
                FormatElement(HistoryContentSource.FieldNames.FormattedList.ToString(), NewLineSeparatedList(cm), false, false);
                writer.WriteEndElement();
            }
            // The short section never contains group labels. Its text is semicolon-separated and
            // its list is newline-separated.
            if (cms.Count > 0)
            {
                writer.WriteStartElement(Prefix + FieldNames.CurrentMedicationShort.ToString());
                FormatElement(HistoryContentSource.FieldNames.FormattedText.ToString(), SemicolonSeparatedList(cms), false, false);
                FormatElement(HistoryContentSource.FieldNames.FormattedList.ToString(), NewLineSeparatedList(cms), false, false);
                writer.WriteEndElement();
            }

        }

        /// <summary>
        /// Writes the patient's address history, falling back to the person's own address when no
        /// history records match.
        /// </summary>
        void GetAddressHistory()
        {
            if (!NeedsAddressHistory())
                return;
            // All address queries run inside this using scope. It is disposed when the method
            // leaves, including on an early exit or an exception.
            using (new ObjectContextUnloadType(objectContext, typeof(AddressHistory)))
            {
                string filter = "PersonUid = {0}";
                object[] values = new object[] { patientUid };
                // Inside a visit with an as-of date, only records with a null EndDateTime or one
                // before midnight of the following day are kept. For example, an as-of time of
                // 14:00 on day D gives the bound "start of D+1", so a record ending at any time on
                // day D still matches.
                if (withinVisit && asOfDate.HasValue)
                {
                    filter += " AND (EndDateTime = NULL OR EndDateTime < {1})";
                    values = new object[2] { patientUid, asOfDate.DateTime.AddDays(1).Date };
                }
                AddressHistoryFactory f = new AddressHistoryFactory(objectContext);
                IEntityObjectList<AddressHistory> addressHistory = f.Find(filter, values);

                // An empty or null result triggers the fallback: a home-type address history built
                // from the Person record, provided its Address1 holds any address text.
                if (addressHistory == null || addressHistory.Count == 0)
                {
                    // hmmm, so apparently there some cases (if there are no address hx records),
                    // that only person.address should be output with sections like:
                    // CurrentAddress
                    // CurrentMailingAddress
                    // AddressAndDrivingDistanceToClinic
                    // AddressAndDrivingDistanceToOffice
                    // so, we need a way to say "HomeAddress" corresponds to the object returned below.
                    // fortunately there seems to be one bit of input that gaurantees no address hx's if we are in this situation, so we can do logic like:
                    // if (withinVisit && !asOfDate.HasValue)
                    Person p = new PersonFactory(objectContext).FindObject(patientUid);
                    if (p != null && HasAddressInfo(p.Address1))
                    {
                        // The new record takes its data from the person, has its start and end
                        // dates cleared and is typed as a home address. The list is then found
                        // again by PersonUid alone, without the as-of date condition used above.
                        AddressHistory ah = f.CreateObject();
                        ah.NewAddressHistory(p);
                        ah.StartDate = null;
                        ah.StartDateTimeNull = null;
                        ah.EndDate = null;
                        ah.EndDateTimeNull = null;
                        ah.AddressTypeUid = SystemGuid.AddressType_Home;
                        addressHistory = f.Find("PersonUid={0}", p.PersonUid);
                    }
                }

                if (addressHistory != null && addressHistory.Count > 0)
                {
                    // sort it by StartDateTime asc
                    addressHistory.Sort("StartDateTime", SortDirection.Ascending);

                    _historyFormatter.FormatAddressList(FieldNames.AddressHistory.ToString(), addressHistory);
                }
            }
        }

        /// <summary>
        /// Returns true when the address is non-null and at least one of its seven text fields
        /// holds a non-whitespace character. For example, an address whose only filled field is
        /// City counts, while one with every field blank or whitespace does not.
        /// </summary>
        static bool HasAddressInfo(Address address)
        {
            return (address != null &&
                (!string.IsNullOrWhiteSpace(address.AddressString) ||
                    !string.IsNullOrWhiteSpace(address.Address1) ||
                    !string.IsNullOrWhiteSpace(address.Address2) ||
                    !string.IsNullOrWhiteSpace(address.City) ||
                    !string.IsNullOrWhiteSpace(address.State) ||
                    !string.IsNullOrWhiteSpace(address.Zip) ||
                    !string.IsNullOrWhiteSpace(address.Country))
                );
        }

        /// <summary>
        /// Writes current implantable devices together with the history of each corrected device
        /// group, using a sibling context that is disposed at the end.
        /// </summary>
        void GetImplantableDeviceHistory()
        {
            if (!NeedsImplantableDeviceHistory())
                return;

            using (ObjectContext innerContext = objectContext.CreateSiblingContext())
            {
                string sortField = "DeviceActiveDate";

                // Inside a visit with an as-of date, that date is used; otherwise today is used
                // for both the utility and the list queries.
                NeoDate asOf = withinVisit && asOfDate.HasValue ? asOfDate : NeoDate.Today;

                // Loads the patient's device history into innerContext before the history utility
                // is created on that same context.
                innerContext.GetObjects("LoadPatientImplantabllanleRialDeviceHistory", "@patientUid", patientUid.ToString());
                MedicalDeviceHistoryUtility hx = new MedicalDeviceHistoryUtility(patientUid, "PatientUid", Guid.Empty, asOf, innerContext, null);
                // Current devices as of asOf, sorted ascending by DeviceActiveDate.
                IEntityObjectList<PatientMedicalDeviceHistory> groupedHistory = hx.GetCurrentList(asOf, false, sortField, SortDirection.Ascending);
                if (groupedHistory != null && groupedHistory.Count > 0)
                {
                    // The full current list is passed to the formatter unchanged; the corrections
                    // are collected in two extra lists.
                    List<PatientMedicalDeviceHistory> currentDevices = groupedHistory.Cast<PatientMedicalDeviceHistory>().ToList();
                    List<PatientMedicalDeviceHistory> correctedHx = new List<PatientMedicalDeviceHistory>();
                    List<PatientMedicalDeviceHistory> currentCorrections = new List<PatientMedicalDeviceHistory>();
                    // load corrections
                    foreach (PatientMedicalDeviceHistory d in groupedHistory)
                    {
                        // only call this for corrected
                        if (d.GroupingUid == Guid.Empty)
                            continue;
                        IEntityObjectList<PatientMedicalDeviceHistory> groupHx = hx.GetGroupHistoryList(d.GroupingUid, asOf, true);
                        if (groupHx != null && groupHx.Count > 0)
                        {
                            // sort for proper labeling on output
                            ((IEntityObjectList)groupHx).Sort(sortField, SortDirection.Ascending);
                            correctedHx.AddRange(groupHx.Cast<PatientMedicalDeviceHistory>().ToList());
                            // Every group's history goes to correctedHx, but only groups whose
                            // current entry is not a delete also go to currentCorrections, so
                            // currentCorrections is always a subset of correctedHx.
                            if (!d.IsDelete)
                            {
                                currentCorrections.AddRange(groupHx.Cast<PatientMedicalDeviceHistory>().ToList());
                            }
                        }
                    }
                    _historyFormatter.FormatImplantableDeviceLists(FieldNames.ImplantableDeviceHistory.ToString(), currentDevices, correctedHx, currentCorrections);
                }

            }
        }

        /// <summary>
        /// Returns Code9 alone when Code10 is null or empty, otherwise "Code10-Code9". For example,
        /// Code10 "X" and Code9 "Y" give "X-Y", and an empty Code10 with Code9 "Y" gives "Y".
        /// </summary>
        string CombineDXCodes(PatientProblemDiagnosisHistory dxHistory)
        {
            string dxCode = "";
            if (string.IsNullOrEmpty(dxHistory.Code10))
                dxCode = dxHistory.Code9;
            else
                dxCode = dxHistory.Code10 + "-" + dxHistory.Code9;

            return dxCode;
        }

        /// <summary>
        /// Maps a history group uid to whether that group should be rendered. Groups with no
        /// matching branch return true.
        /// </summary>
        bool NeedThisHistoryType(Guid groupUid)
        {
            if (groupUid.Equals(SystemGuid.HistoryGroupDrugAllergy) || groupUid.Equals(SystemGuid.HistoryGroupEnvironmentAllergy) || groupUid.Equals(SystemGuid.HistoryGroupFoodAllergy))
                return NeedsAllergiesHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupFamilyHistory))
            {
                // The family history check still runs, and caches its answer in Needs, but this
                // group always yields false here.
                NeedsFamilyHistory();
                return false;
            }
            if (groupUid.Equals(SystemGuid.HistoryGroupGeneticScreening))
                return NeedsGeneticScreening();
            // Immunization and medical history groups are never rendered through this check,
            // whatever was requested.
            if (groupUid.Equals(SystemGuid.HistoryGroupImmunizationHistory))
                return false;
            if (groupUid.Equals(SystemGuid.HistoryGroupInfectionHistory))
                return NeedsInfectionHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupMedicalHistory))
                return false;
            if (groupUid.Equals(SystemGuid.HistoryGroupMedicationHistory))
                return NeedsMedicationHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupMenstrualHistory))
                return NeedsMenstrualHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupPregnancyHistory))
                return NeedsPregnancyHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupSocialHistory))
                return NeedsSocialHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupSpecialtyHistory))
                return NeedsSpecialtyHistory();
            // Surgical, diabetes and preventative care groups run the procedure history check,
            // caching its result, and then return false.
            if (groupUid.Equals(SystemGuid.HistoryGroupSurgicalHistory) || groupUid.Equals(SystemGuid.HistoryGroupDiabetes) || groupUid.Equals(SystemGuid.HistoryGroupPreventativeCare))
            {
                NeedsProcedureHistory();
                return false;
            }
            if (groupUid.Equals(SystemGuid.HistoryGroupAddressHistory))
                return NeedsAddressHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupMedicalDeviceHistory))
                return NeedsImplantableDeviceHistory();
            if (groupUid.Equals(SystemGuid.HistoryGroupFunctionalAssessment))
                return NeedsFunctionalAssessmentHistory();
            return true;
        }

        /// <summary>
        /// The pattern shared by the Needs methods is: a cached answer is returned first; a null
        /// requestedFields returns true without caching; otherwise the computed answer is cached
        /// under the same key used for the lookup. If the two keys ever differ, the lookup never
        /// hits and the second Add throws because the key already exists.
        /// </summary>
        bool NeedsActiveDiagnosis()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsActiveDiagnosis", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;

            if (requestedFields.Contains(FieldNames.ActiveDiagnosis.ToString()))
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.ActiveDiagnosisNamesOnly.ToString()))
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.ActiveDiagnosisBeforeVisit.ToString()) && withinVisit)
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.ActiveDiagnosisNamesOnlyBeforeVisit.ToString()) && withinVisit)
            {
                need = true;
            }


            Needs.Add("NeedsActiveDiagnosis", need);
            return need;
        }

        /// <summary>
        /// True when active problems or problem history are requested; their before-visit variants
        /// count only inside a visit.
        /// </summary>
        bool NeedsProblems()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsProblems", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains(FieldNames.ActiveProblems.ToString()))
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.ProblemHistory.ToString()))
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.ActiveProblemsBeforeVisit.ToString()) && withinVisit)
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.ProblemHistoryBeforeVisit.ToString()) && withinVisit)
            {
                need = true;
            }
            Needs.Add("NeedsProblems", need);
            return need;
        }

        /// <summary>
        /// True when either the surgical history or the complete surgical history field is
        /// requested.
        /// </summary>
        bool NeedsSurgicalHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsSurgicalHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains(FieldNames.SurgicalHistory.ToString()))
            {
                need = true;
            }
            else if (requestedFields.Contains(FieldNames.CompleteSurgicalHistory.ToString()))
            {
                need = true;
            }
            Needs.Add("NeedsSurgicalHistory", need);
            return need;
        }

        /// <summary>
        /// True when any one of five fields is requested: the two surgical fields, diabetes
        /// procedures, preventative care or procedure history.
        /// </summary>
        bool NeedsProcedureHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsProcedureHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains(FieldNames.SurgicalHistory.ToString()) ||
                requestedFields.Contains(FieldNames.CompleteSurgicalHistory.ToString()) ||
                requestedFields.Contains(FieldNames.DiabetesProcedureHistory.ToString()) ||
                requestedFields.Contains(FieldNames.PreventativeCareHistory.ToString()) ||
                requestedFields.Contains(FieldNames.ProcedureHistory.ToString()))
            {
                need = true;
            }
            Needs.Add("NeedsProcedureHistory", need);
            return need;
        }

        /// <summary>
        /// Controls whether GetAddressHistory queries anything at all, and is also what
        /// NeedThisHistoryType reports for the address history group.
        /// </summary>
        bool NeedsAddressHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsAddressHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains(FieldNames.AddressHistory.ToString()))
            {
                need = true;
            }
            Needs.Add("NeedsAddressHistory", need);
            return need;
        }

        /// <summary>
        /// The cache key is spelled the same way in the lookup and in the Add, which keeps this
        /// answer cached correctly.
        /// </summary>
        bool NeedsImplantableDeviceHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsImplantaableDeviceHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains(FieldNames.ImplantableDeviceHistory.ToString()))
            {
                need = true;
            }
            Needs.Add("NeedsImplantaableDeviceHistory", need);
            return need;
        }

        /// <summary>
        /// True when either the problem story or the problem story history field is requested.
        /// </summary>
        bool NeedsProblemStory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsProblemStory", out need))
                return need;
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains(FieldNames.ProblemStory.ToString()) || requestedFields.Contains(FieldNames.ProblemStoryHistory.ToString()))
            {
                need = true;
            }
            Needs.Add("NeedsProblemStory", need);
            return need;
        }

        bool NeedsAllergiesHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsAllergiesHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches the literal names "Allergy" or "Allergies" rather than FieldNames values;
            // NeedThisHistoryType uses this one answer for drug, environment and food allergy
            // groups.
            if (requestedFields.Contains("Allergy"))
            {
                need = true;
            }
            else if (requestedFields.Contains("Allergies"))
            {
                need = true;
            }
            Needs.Add("NeedsAllergiesHistory", need);
            return need;
        }

        bool NeedsImmunizationHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsImmunizationHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Immunization".
            if (requestedFields.Contains("Immunization"))
            {
                need = true;
            }
            Needs.Add("NeedsImmunizationHistory", need);
            return need;
        }

        bool NeedsVaccineAdministeredDetail()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsVaccineAdministeredDetail", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "VaccineAdministered".
            if (requestedFields.Contains("VaccineAdministered"))
            {
                need = true;
            }
            Needs.Add("NeedsVaccineAdministeredDetail", need);
            return need;
        }

        bool NeedsSocialHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsSocialHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Social".
            if (requestedFields.Contains("Social"))
            {
                need = true;
            }
            Needs.Add("NeedsSocialHistory", need);
            return need;
        }

        bool NeedsSpecialtyHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsSpecialtyHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Specialty".
            if (requestedFields.Contains("Specialty"))
            {
                need = true;
            }
            Needs.Add("NeedsSpecialtyHistory", need);
            return need;
        }

        bool NeedsHistoryComment()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsHistoryComment", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // True only when the HistoryComment field is requested.
            if (requestedFields.Contains(FieldNames.HistoryComment.ToString()))
            {
                need = true;
            }
            Needs.Add("NeedsHistoryComment", need);
            return need;
        }

        bool NeedsMedicalHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsMedicalHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Diagnosis".
            if (requestedFields.Contains("Diagnosis"))
            {
                need = true;
            }
            Needs.Add("NeedsMedicalHistory", need);
            return need;
        }

        // there is no "current" standing for the Medication History
        //      the time frame concept only applies to active(not stopped yet) suspended(stopped but expected to resume in the future) inactive(not going to start yet)
        bool NeedsMedicationHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsMedicationHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Medication"; this is separate from the current
            // medication check used by GetCurrentMedicationInfo.
            if (requestedFields.Contains("Medication"))
            {
                need = true;
            }
            Needs.Add("NeedsMedicationHistory", need);
            return need;
        }

        bool NeedsFamilyHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsFamilyHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Family".
            if (requestedFields.Contains("Family"))
            {
                need = true;
            }
            Needs.Add("NeedsFamilyHistory", need);
            return need;
        }

        bool NeedsInfectionHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsInfectionHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Infection".
            if (requestedFields.Contains("Infection"))
            {
                need = true;
            }
            Needs.Add("NeedsInfectionHistory", need);
            return need;
        }

        bool NeedsGeneticScreening()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsGeneticScreening", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Genetic".
            if (requestedFields.Contains("Genetic"))
            {
                need = true;
            }
            Needs.Add("NeedsGeneticScreening", need);
            return need;
        }

        bool NeedsMenstrualHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsMenstrualHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            // Matches only the literal name "Menstrual".
            if (requestedFields.Contains("Menstrual"))
            {
                need = true;
            }
            Needs.Add("NeedsMenstrualHistory", need);
            return need;
        }

        bool NeedsPregnancyHistory()
        {
            bool need = false;
            if (Needs.TryGetValue("NeedsPregnancyHistory", out need))
                return need;
            // if requestedFields is null, that means no specific section was requested, therefore render everything available.
            if (requestedFields == null)
                return true;
            if (requestedFields.Contains("Pregnancy"))
            {
                need = true;
            }
            // A separate test rather than an else branch: either "Pregnancy" or "ComprehensiveOB"
            // alone is enough to set need to true.
            if (requestedFields.Contains("ComprehensiveOB"))
            {
                need = true;
            }
            Needs.Add("NeedsPregnancyHistory", need);
            return need;
        }


        #endregion
    }
}
