/*
 * Applies one incoming family-history update to a person's records. ApplyChanges resolves the
 * relationship and disease lookup rows, finds or creates the person's family-history row and the
 * disease row under it, copies fields onto both, then saves once with an audit entry. A failed
 * lookup returns false before the save, and any exception is caught and also reported as false.
 * The maternal and paternal SNOMED code lists appear twice, once to choose the lookup filter and
 * once to set IsMaternal or IsPaternal, so a row written by one update is matched by the next only
 * while both lists agree.
 */
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using log4net.Core;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    /// <summary>
    /// Holds no state of its own, so each call works only through the ObjectContext it is given.
    /// </summary>
    public class IcMessageUpdateFamilyHistory : IIcMessageUpdate<FamilyHistoryUpdateDto>
    {
        /// <summary>
        /// Returns true only after SaveChangesWithAudit succeeds. The steps must run in this order
        /// because the disease row is keyed by the family-history row's Uid, and the two lookups
        /// supply the Guids used to find or create both rows.
        /// </summary>
        public bool ApplyChanges(ObjectContext objectContext, Person localPerson, FamilyHistoryUpdateDto updateDto)
        {
            try
            {
                if (localPerson == null || updateDto == null)
                    return false;

                PatientFamilyHistory patientFamilyHistoryRow = null;
                PatientFamilyHistoryDisease patientFamilyHistoryDiseaseRow = null;

                //look-up the necessary rows and ensure the individual lookups are there, if we can't get familyrelationships and plans we need to bail
                ListHxRelationship familyHxRelationshipRow = GetHxRelationshipRow(objectContext, updateDto.SourceRelationship, updateDto.SNOMEDRelationship);
                // Without a relationship row there is no HxRelationshipUid to key the
                // family-history row, so the update is dropped.
                if (familyHxRelationshipRow == null)
                {
                    string logMessage = "Could not find a family history relationship type that matched values - Name:" + updateDto.SourceRelationship + " | SNOMED:" + updateDto.SNOMEDRelationship;
                    return false;
                }

                //double lookup to Disease
                ListDisease diseaseRowType = GetDiseaseRow(objectContext, updateDto.SourceCondition, updateDto.SNOMEDCondition);

                // GetDiseaseRow tries the source name before the SNOMED concept, so a name match
                // wins even when the codes point elsewhere.
                if (diseaseRowType == null)
                {
                    string logMessage = "Could not find a disease type that matched values - Name:" + updateDto.SourceCondition + " , SNOMED:" + updateDto.SNOMEDCondition;
                    return false;
                }

                //find or create the PatientFamilyHistory row
                patientFamilyHistoryRow = FindCreatePatientFamilyHistoryRow(objectContext, localPerson, familyHxRelationshipRow.HxRelationshipUid, updateDto.SNOMEDRelationship, updateDto.MemberName);
                // FindCreatePatientFamilyHistoryRow returns null only for a null context or
                // person.
                if (patientFamilyHistoryRow == null)
                    return false;


                //find  or create the patientHx disease row
                patientFamilyHistoryDiseaseRow = CreatePatientFamilyHistoryDiseaseRow(objectContext, patientFamilyHistoryRow.PatientFamilyHistoryUid, diseaseRowType.DiseaseUid);
                if (patientFamilyHistoryDiseaseRow == null)
                    return false;

                //handle fields and remaining properties
                ApplyPatientFamilyHistoryChanges(objectContext, patientFamilyHistoryRow, updateDto);
                ApplyPatientFamilyHistoryDiseaseChanges(objectContext, patientFamilyHistoryDiseaseRow, updateDto);

                // One save covers both rows, so this call saves neither of them when an earlier
                // step returned false.
                objectContext.SaveChangesWithAudit("IcPolling", "Patient Family History Update");
                return true;
            }
            catch (Exception e)
            {
                // Any exception, including one raised by the save, becomes false and is not
                // rethrown.
                return false;
            }

        }

        private void ApplyPatientFamilyHistoryChanges(ObjectContext objectContext, PatientFamilyHistory familyHistoryRow, FamilyHistoryUpdateDto incomingFamilyHxChanges)
        {

            // A change here makes the stored name follow the incoming one, even to blank. That in
            // turn changes the exact-name lookup the next update will use.
            if (ValueIsChanged(familyHistoryRow.Name, incomingFamilyHxChanges.MemberName))
            {
                familyHistoryRow.Name = incomingFamilyHxChanges.MemberName;
            }


            //lets make sure local timestamp is same or older.
            if (incomingFamilyHxChanges.CreateDate > DateTime.MinValue)
            {
                var rd = familyHistoryRow.RecordDateTime;
                //update the row if there is new info.
                if (familyHistoryRow.RecordDateTime > incomingFamilyHxChanges.CreateDate)
                {
                    familyHistoryRow.RecordDateTime = incomingFamilyHxChanges.CreateDate;
                }
            }
            if (incomingFamilyHxChanges.ReportedDate > DateTime.MinValue)
            {
                //update the row if there is new 
                if (familyHistoryRow.ActiveDate == null || familyHistoryRow.ActiveDate.DateTime > incomingFamilyHxChanges.ReportedDate)
                {
                    familyHistoryRow.ActiveDate = incomingFamilyHxChanges.ReportedDate;
                }
            }

            List<string> maternalRelationship = new List<string>
            {
                "394857004",//	Maternal grandfather
                "442031000124102", //	Maternal uncle
                "736454006",	//Maternal grandmother
                "394859001"	//Maternal great-grandfather
            };
            List<string> paternalRelationship = new List<string>
            {
                "394856008",//Paternal grandmother
                "442041000124107",//Paternal uncle
                "736455007",//Paternal grandfather
                "394858009"//Paternal great-grandmother
            };

            // Only the listed codes set a side flag. Other codes leave both flags as they were,
            // and neither flag is ever cleared here.
            if (maternalRelationship.Contains(incomingFamilyHxChanges.SNOMEDRelationship))
            {
                familyHistoryRow.IsMaternal = true;
            }
            else if (paternalRelationship.Contains(incomingFamilyHxChanges.SNOMEDRelationship))
            {
                familyHistoryRow.IsPaternal = true;
            }
        }

        /// <summary>
        /// Copies onset age, cause of death, record date and status onto the disease row. The
        /// status also adds a dated note through SetFamilyHistoryDiseaseNotes.
        /// </summary>
        private void ApplyPatientFamilyHistoryDiseaseChanges(ObjectContext objectContext, PatientFamilyHistoryDisease familyHistoryDiseaseRow, FamilyHistoryUpdateDto incomingFamilyHxChanges)
        {
            string notes = null;

            // An OnsetAge of zero or less leaves the onset time frame untouched. For 45, the
            // Answer and Value both become "Onset Age - 45", and any fuzzy date is cleared.
            if (incomingFamilyHxChanges.OnsetAge > 0)
            {
                familyHistoryDiseaseRow.AgeAtOnsetTimeFrame.TimeFrameUid = Guid.Parse("d6153566-df35-42ae-8cba-b36544c53133");
                familyHistoryDiseaseRow.AgeAtOnsetTimeFrame.Answer = "Onset Age - " + incomingFamilyHxChanges.OnsetAge;
                familyHistoryDiseaseRow.AgeAtOnsetTimeFrame.Value = "Onset Age - " + incomingFamilyHxChanges.OnsetAge;
                familyHistoryDiseaseRow.AgeAtOnsetTimeFrame.FuzzyDate = null;
            }

            if (incomingFamilyHxChanges.IsCauseOfDeath != familyHistoryDiseaseRow.IsCauseOfDeath)
            {
                familyHistoryDiseaseRow.IsCauseOfDeath = incomingFamilyHxChanges.IsCauseOfDeath;
            }
            // Unlike the parent row, the disease row's RecordDateTime is overwritten by any set
            // CreateDate, whether earlier or later.
            if (incomingFamilyHxChanges.CreateDate > DateTime.MinValue)
            {
                familyHistoryDiseaseRow.RecordDateTime = incomingFamilyHxChanges.CreateDate;
            }

            // The three status branches set ActiveDate the same way, falling back to the current
            // UTC time when no reported date arrived. They differ only in the note's label, and a
            // null status or any other Id writes no note.
            if (incomingFamilyHxChanges.ProblemStatusType?.Id == (int)ProblemStatusTypeId.Active)
            {
                if (incomingFamilyHxChanges.ReportedDate > DateTime.MinValue)
                    familyHistoryDiseaseRow.ActiveDate = incomingFamilyHxChanges.ReportedDate;
                else
                    familyHistoryDiseaseRow.ActiveDate = DateTime.UtcNow;
                notes = "Premium Portal Status - Active (" + familyHistoryDiseaseRow.ActiveDate.ToShortDateString() + ")";

            }
            else if (incomingFamilyHxChanges.ProblemStatusType?.Id == (int)ProblemStatusTypeId.Inactive)
            {
                if (incomingFamilyHxChanges.ReportedDate > DateTime.MinValue)
                    familyHistoryDiseaseRow.ActiveDate = incomingFamilyHxChanges.ReportedDate;
                else
                    familyHistoryDiseaseRow.ActiveDate = DateTime.UtcNow;
                notes = "Premium Portal Status - Inactive (" + familyHistoryDiseaseRow.ActiveDate.ToShortDateString() + ")";

            }
            else if (incomingFamilyHxChanges.ProblemStatusType?.Id == (int)ProblemStatusTypeId.Resolved)
            {
                if (incomingFamilyHxChanges.ReportedDate > DateTime.MinValue)
                    familyHistoryDiseaseRow.ActiveDate = incomingFamilyHxChanges.ReportedDate;
                else
                    familyHistoryDiseaseRow.ActiveDate = DateTime.UtcNow;
                notes = "Premium Portal Status - Resolved (" + familyHistoryDiseaseRow.ActiveDate.ToShortDateString() + ")";

            }

            if (!string.IsNullOrEmpty(notes))
            {
                SetFamilyHistoryDiseaseNotes(familyHistoryDiseaseRow, notes);
            }

        }

        /// <summary>
        /// Prepends the new note above the existing text, so the newest note comes first. Existing
        /// "A" plus new "B" gives "B", a newline, then "A".
        /// </summary>
        private void SetFamilyHistoryDiseaseNotes(PatientFamilyHistoryDisease familyHistoryDiseaseRow, string notes)
        {
            try
            {
                familyHistoryDiseaseRow.Notes = string.IsNullOrEmpty(familyHistoryDiseaseRow.Notes) ? notes : notes + Environment.NewLine + familyHistoryDiseaseRow.Notes;
            }
            catch
            {
                // If the assignment throws, the exception is swallowed only when Notes already
                // contains this exact text. Otherwise it is rethrown to ApplyChanges, which turns
                // it into false.
                if ((familyHistoryDiseaseRow.Notes?.IndexOf(notes) ?? -1) < 0)
                    throw;
            }
        }

        /// <summary>
        /// Looks for an open row (not deleted, no InactiveDate) for this person, relationship and
        /// exact name. For the listed side-specific codes, IsMaternal or IsPaternal is added to the
        /// filter.
        /// </summary>
        public PatientFamilyHistory FindCreatePatientFamilyHistoryRow(ObjectContext oc, Person localPerson, Guid patientRelationshipId, string relationshipSnomed, string familyMemberName)
        {
            if (oc == null || localPerson == null)
                return null;

            PatientFamilyHistory fam;
            PatientFamilyHistoryFactory factory = new PatientFamilyHistoryFactory(oc);

            // Different logic for paternal and maternal relationships:
            List<string> maternalRelationship = new List<string>
            {
                "394857004",//	Maternal grandfather
                "442031000124102", //	Maternal uncle
                "736454006",	//Maternal grandmother
                "394859001"	//Maternal great-grandfather
            };
            List<string> paternalRelationship = new List<string>
            {
                "394856008",//Paternal grandmother
                "442041000124107",//Paternal uncle
                "736455007",//Paternal grandfather
                "394858009"//Paternal great-grandmother
            };

            if (maternalRelationship.Contains(relationshipSnomed))
            {
                fam = factory.FindFirst("PatientUid = {0} AND HxRelationshipUid = {1} AND Name = {2} AND IsDelete = {3} AND InactiveDate = {4} AND IsMaternal = {5}",
                  localPerson.PersonUid, patientRelationshipId, familyMemberName, false, null, true);
            }
            else if (paternalRelationship.Contains(relationshipSnomed))
            {
                fam = factory.FindFirst("PatientUid = {0} AND HxRelationshipUid = {1} AND Name = {2} AND IsDelete = {3} AND InactiveDate = {4} AND IsPaternal = {5}",
                localPerson.PersonUid, patientRelationshipId, familyMemberName, false, null, true);
            }
            else
                fam = factory.FindFirst("PatientUid = {0} AND HxRelationshipUid = {1} AND Name = {2} AND IsDelete = {3} AND InactiveDate = {4}",
                   localPerson.PersonUid, patientRelationshipId, familyMemberName, false, null);

            // A new row gets only the person and relationship here. Its name, dates and side flags
            // are filled in by ApplyPatientFamilyHistoryChanges before the save.
            if (fam == null)
            {
                fam = factory.CreateObject();
                fam.PatientUid = localPerson.PersonUid;
                fam.HxRelationshipUid = patientRelationshipId;
            }

            // Every returned row, whether found or new, is marked as patient input.
            fam.IsPatientInput = true;

            return fam;
        }

        /// <summary>
        /// Reuses an existing row for the same family-history row and disease, so repeated updates
        /// edit that row instead of adding another.
        /// </summary>
        private PatientFamilyHistoryDisease CreatePatientFamilyHistoryDiseaseRow(ObjectContext oc, Guid patientFamilyHistoryRowId, Guid diseaseRowId)
        {
            PatientFamilyHistoryDisease patFamHxDis;
            PatientFamilyHistoryDiseaseFactory factory = new PatientFamilyHistoryDiseaseFactory(oc);

            patFamHxDis = factory.FindFirst("PatientFamilyHistoryUid = {0} AND DiseaseUid = {1}", patientFamilyHistoryRowId, diseaseRowId);
            if (patFamHxDis == null)
            {
                patFamHxDis = factory.CreateObject();
                patFamHxDis.PatientFamilyHistoryUid = patientFamilyHistoryRowId;
                patFamHxDis.DiseaseUid = diseaseRowId;
            }

            return patFamHxDis;
        }

        /// <summary>
        /// Tries five filters from strictest to loosest and stops at the first hit: name plus
        /// SNOMED code, the code alone, the code as maternal variant, the code as paternal variant,
        /// then the name alone. Returns null if all five miss or the context is null.
        /// </summary>
        public ListHxRelationship GetHxRelationshipRow(ObjectContext oc, string relationshipName, string relationshipSnomed)
        {
            if (oc == null)
                return null;

            ListHxRelationship hxRelationship;

            ListHxRelationshipFactory factory = new ListHxRelationshipFactory(oc);

            hxRelationship = factory.FindFirst("Name = {0} AND SnomedConceptID = {1}", relationshipName, relationshipSnomed);
            if (hxRelationship == null)
                hxRelationship = factory.FindFirst("SnomedConceptID = {0}", relationshipSnomed);
            if (hxRelationship == null)
                hxRelationship = factory.FindFirst("MaternalSnomedConceptID = {0}", relationshipSnomed);
            if (hxRelationship == null)
                hxRelationship = factory.FindFirst("PaternalSnomedConceptID = {0}", relationshipSnomed);
            if (hxRelationship == null)
                hxRelationship = factory.FindFirst("Name = {0}", relationshipName);

            return hxRelationship;
        }

        private ListDisease GetDiseaseRow(ObjectContext oc, string diseaseName, string diseaseSnomed)
        {
            ListDisease diseaseRowType = new ListDiseaseFactory(oc).FindFirst("Name = {0}", diseaseName);

            if (diseaseRowType == null)
            {
                // Each SNOMED description with this concept id is tried in returned order. The
                // first disease whose description or family-history description Uid matches is
                // returned.
                IEntityObjectList<MasterSnomedDescription> masterSnomedDescriptions = new MasterSnomedDescriptionFactory(oc).Find("conceptId", diseaseSnomed);

                foreach (var masterSnomedDescription in masterSnomedDescriptions)
                {
                    ListDisease disease = new ListDiseaseFactory(oc).FindFirst("DescriptionUid = {0} OR FamilyHistoryDescriptionUid = {1}", masterSnomedDescription.DescriptionUid, masterSnomedDescription.DescriptionUid);
                    if (disease != null)
                        return disease;
                }

            }

            // Null here means neither the name nor the concept matched.
            return diseaseRowType;
        }

        /// <summary>
        /// Two blank values count as equal; otherwise trimmed text is compared. "Ann " against
        /// "Ann" is unchanged, while a stored "Ann" against an incoming null counts as changed.
        /// </summary>
        private bool ValueIsChanged(string localValue, string incomingValue)
        {
            if (string.IsNullOrWhiteSpace(localValue) && string.IsNullOrWhiteSpace(incomingValue))
                return false;
            if (string.IsNullOrWhiteSpace(localValue) || !localValue.Trim().Equals(incomingValue?.Trim()))
                return true;
            return false;

        }

    }
}
