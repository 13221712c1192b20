using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.Prm.BusinessObject;

/// <summary>
/// Builds an html string that contains a display of changes that are going to be made to an dravato account.
/// If this builder fails, each step in the build process may add to Errors, thus giving more indication to the user of the error
/// By not checking for IsSuccess when calling the function, the error tables are still shown in the gui, however the message shouldn't be automatically accepted in this scenario
/// This generator expects only one family member header row in the entire message, opposite to PatientHealthMaintenance... Which must accept multiple header rows
/// </summary>
using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    //A header row of FamilyHistory is created when such is detected
    public class IcHtmlGeneratorFamilyHistory: IcHtmlGeneratorBase, IIcHtmlGenerator<FamilyHistoryUpdateDto>
    {
        
        //Generate html without accessing database
        public IcGenerateHtmlResults GenerateHtml(Person localPerson, FamilyHistoryUpdateDto updateDto)
        {
            // This overload does no lookups. It always returns the success flag of a fresh details
            // object, with null html and zero rows.
            IcHtmlGenerationDetails htmlGenerationDetails = new IcHtmlGenerationDetails();
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
        }

        //Generate html with accessing database, this should be the only function used
        public IcGenerateHtmlResults GenerateHtml(ObjectContext oc, Person localPerson, FamilyHistoryUpdateDto updateDto)
        {
            IcHtmlGenerationDetails htmlGenerationDetails = new IcHtmlGenerationDetails();
            // A missing person or update produces no html and zero rows. No error entry is added.
            if (localPerson == null || updateDto == null)
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            string labsChangesHtml = ProcessFamilyHistoryChanges(oc, localPerson, updateDto, htmlGenerationDetails);
            // Nothing is shown only when there are no changes and no errors. If errors exist,
            // building continues so the error table still renders even though the changes html is
            // empty.
            if (String.IsNullOrWhiteSpace(labsChangesHtml) && htmlGenerationDetails.IsSuccess)
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            StringBuilder html = new StringBuilder("");
            // The error table is placed ahead of the changes table so lookup failures are read
            // first.
            html.Append(CreateErrorTableHtml(htmlGenerationDetails));
            html.Append(CreateChangesTableHtml(labsChangesHtml));
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, html.ToString(), htmlGenerationDetails.GeneratedRowCount);
        }
        
        //Create html Containing table changes
        private string ProcessFamilyHistoryChanges(ObjectContext oc, Person localPerson, FamilyHistoryUpdateDto incomingFamilyHxChanges, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            //Maintain an individual stringbuilder, rather than using html.append throughout. This allows us to skip a table if the update fails due to mismatched value
            StringBuilder familyHistoryChangesHtml = new StringBuilder("");
            //If all necessary identifiers are missing, abort
            if (String.IsNullOrWhiteSpace(incomingFamilyHxChanges.SourceRelationship) && String.IsNullOrWhiteSpace(incomingFamilyHxChanges.SNOMEDRelationship))
            {
                // Either identifier alone is enough. When both are blank, the message still echoes
                // both so staff can see what arrived.
                string newError = "No family history relationship type identifiers were provided - Name:" + incomingFamilyHxChanges.SourceRelationship + " | SNOMED:" + incomingFamilyHxChanges.SNOMEDRelationship;
                htmlGenerationDetails.Errors.Add(newError);
            }
            if (String.IsNullOrWhiteSpace(incomingFamilyHxChanges.SourceCondition) && String.IsNullOrWhiteSpace(incomingFamilyHxChanges.SNOMEDCondition))
            {
                string newError = "No disease type identifiers were provided - Name:" + incomingFamilyHxChanges.SourceCondition + " | SNOMED:" + incomingFamilyHxChanges.SNOMEDCondition;
                htmlGenerationDetails.Errors.Add(newError);
            }
            // Both identifier checks run before this return, so both errors can be reported
            // together. No database lookup happens while either set is missing.
            if (htmlGenerationDetails.Errors.Count > 0)
                return string.Empty;
            //Use a function to find the correct hx relationship, can differ in name, so also check name
            ListHxRelationship hxRelationshipRow = GetHxRelationshipRow(oc, incomingFamilyHxChanges.SourceRelationship, incomingFamilyHxChanges.SNOMEDRelationship);
            //Return empty string when relationship type is not found
            if (hxRelationshipRow == null)
            {
                string newError = "Could not find a family history relationship type that matched values - Name:" + incomingFamilyHxChanges.SourceRelationship + " | SNOMED:" + incomingFamilyHxChanges.SNOMEDRelationship;
                htmlGenerationDetails.Errors.Add(newError);
                // Nothing later can be built without a relationship row, so only the error table
                // will show.
                return string.Empty;
            }
            //Use a function to find the correct pat family hx patient row, determines whether historical OR new value will be used
            PatientFamilyHistory patientFamilyHistoryRow = GetPatientFamilyHistoryRow(oc, localPerson, hxRelationshipRow.HxRelationshipUid, incomingFamilyHxChanges.SNOMEDRelationship, incomingFamilyHxChanges.MemberName);
            // A row matches only on the same patient, relationship type and exact member name, and
            // only if it is not deleted and has no inactive date. Whitelisted codes add a maternal
            // or paternal filter.
            if(patientFamilyHistoryRow == null)
            {
                //Since there are no patient row matches, new value is shown for all fields automatically in Red Bold
                familyHistoryChangesHtml.Append(CreateChangedItemHtml("Relationship Type", "", hxRelationshipRow.Name, htmlGenerationDetails));
                // With no existing row the old side is empty, so a name row is added only when a
                // name was sent.
                if(!String.IsNullOrWhiteSpace(incomingFamilyHxChanges.MemberName))
                    familyHistoryChangesHtml.Append(CreateChangedItemHtml("Family Member Name", "", incomingFamilyHxChanges.MemberName, htmlGenerationDetails));
            }
            else
            {
                //Relationship type should be exact match in name or snomed, so this should never show historical value
                familyHistoryChangesHtml.Append(CreateChangedItemHtml("Relationship Type", hxRelationshipRow.Name, hxRelationshipRow.Name, htmlGenerationDetails));
                // Against an existing row, the name appears only when it differs.
                if (ValueIsChanged(patientFamilyHistoryRow.Name, incomingFamilyHxChanges.MemberName))
                    familyHistoryChangesHtml.Append(CreateChangedItemHtml("Family Member Name", patientFamilyHistoryRow.Name, incomingFamilyHxChanges.MemberName, htmlGenerationDetails));
            }
            //Use a function to find the correct disease row, can differ in name, so also check snomed
            ListDisease diseaseRow = GetDiseaseRow(oc, incomingFamilyHxChanges.SourceCondition, incomingFamilyHxChanges.SNOMEDCondition);
            if(diseaseRow == null)
            {
                // The relationship and member name are added so staff can find the entry to add by
                // hand.
                string additionalInfo = "Family Member Relationship: " + hxRelationshipRow.Name;
                if (!String.IsNullOrWhiteSpace(incomingFamilyHxChanges.MemberName))
                    additionalInfo += ", Name: " + incomingFamilyHxChanges.MemberName;
                string newError = "Could not find disease with exact name or SNOMED. (Name: " + incomingFamilyHxChanges.SourceCondition + ", SNOMED: " + incomingFamilyHxChanges.SNOMEDCondition + "). Manually add to patient's family history. " + additionalInfo;
                htmlGenerationDetails.Errors.Add(newError);
                // Returning here discards the relationship and name rows already built, so the
                // preview never shows a partial table.
                return string.Empty;
            }
                
            //Disease should be exact match in name or snomed, so this should never show historical value
            familyHistoryChangesHtml.Append(CreateChangedItemHtml("Disease", "", diseaseRow.Name, htmlGenerationDetails));
            // The label stays null for any status id other than 1, 2 or 3, so no status date row
            // is added in that case.
            string nullableDateLabel = null;
            //Premium Portal Status, if listed will always include date
            if (incomingFamilyHxChanges.ProblemStatusType?.Id == 1)
            {
                familyHistoryChangesHtml.Append(CreateChangedItemHtml("Premium Portal Status", "", "Active", htmlGenerationDetails));
                // A ReportedDate of DateTime.MinValue counts as unset. The empty label then skips
                // the date row.
                nullableDateLabel = incomingFamilyHxChanges.ReportedDate != DateTime.MinValue ? "Active Date" : "";
            }
            else if (incomingFamilyHxChanges.ProblemStatusType?.Id == 2)
            {
                familyHistoryChangesHtml.Append(CreateChangedItemHtml("Premium Portal Status", "", "Inactive", htmlGenerationDetails));
                nullableDateLabel = incomingFamilyHxChanges.ReportedDate != DateTime.MinValue ? "Inactive Date" : "";
            }
            else if (incomingFamilyHxChanges.ProblemStatusType?.Id == 3)
            {
                familyHistoryChangesHtml.Append(CreateChangedItemHtml("Premium Portal Status", "", "Resolved", htmlGenerationDetails));
                nullableDateLabel = incomingFamilyHxChanges.ReportedDate != DateTime.MinValue ? "Resolved Date" : "";
            }
            if (!String.IsNullOrEmpty(nullableDateLabel))
                AppendChangedDate(nullableDateLabel, DateTime.MinValue, incomingFamilyHxChanges.ReportedDate, familyHistoryChangesHtml, htmlGenerationDetails);
            //Onset Age
            if (incomingFamilyHxChanges.OnsetAge > 0)
                familyHistoryChangesHtml.Append(CreateChangedItemHtml("Onset Date", "", "Onset Age - " + incomingFamilyHxChanges.OnsetAge, htmlGenerationDetails));
            //Show cause of death always
            familyHistoryChangesHtml.Append(CreateChangedItemHtml("Cause Of Death?", "", incomingFamilyHxChanges.IsCauseOfDeath.ToString(), htmlGenerationDetails));
            // A CreateDate of DateTime.MinValue adds nothing, because AppendChangedDate drops a
            // row where both dates are empty.
            AppendChangedDate("Recorded Date", DateTime.MinValue, incomingFamilyHxChanges.CreateDate, familyHistoryChangesHtml, htmlGenerationDetails);
            return familyHistoryChangesHtml.ToString();
        }

        //Append date if nonzero value, otherwise do not update html. OldVal SHOULD NEVER be populated, as there is no historical date data to be displayed
        private void AppendChangedDate(string label, DateTime fromDate, DateTime toDate, StringBuilder changeHtml, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            // DateTime.MinValue is treated as "no date". For example, from = MinValue and to =
            // MinValue gives two empty strings and no row.
            string fromDateString = fromDate > DateTime.MinValue ? fromDate.ToShortDateString() : "";
            string toDateString = toDate > DateTime.MinValue ? toDate.ToShortDateString() : "";
            if (String.IsNullOrEmpty(fromDateString) && String.IsNullOrEmpty(toDateString))
                return;
            changeHtml.Append(CreateChangedItemHtml(label, fromDateString, toDateString, htmlGenerationDetails));
        }

        //If a row exists matching these criteria return it
        private PatientFamilyHistory GetPatientFamilyHistoryRow(ObjectContext oc, Person localPerson, Guid patientRelationshipId, string relationshipSnomed, string familyMemberName)
        {
            PatientFamilyHistoryFactory patientFamilyHistoryFactory = new PatientFamilyHistoryFactory(oc);
            //We have defined a whitelist of peds relationship SNOMED concepts that will allow for multiple rows in the table
            //Values for this row came from SNOMED hierarchy browser and represent multiple relations for the same state
            List<string> whitelistMaternalRelations = new List<string> { "394857004", "442031000124102", "736454006", "394859001" };
            List<string> whitelistPaternalRelations = new List<string> { "394856008", "442041000124107", "736455007", "394858009" };
            PatientFamilyHistory patientFamilyHistoryRow;
            if (whitelistMaternalRelations.Contains(relationshipSnomed))
                patientFamilyHistoryRow = patientFamilyHistoryFactory.FindFirst("PatientUid = {0} AND HxRelationshipUid = {1} AND Name = {2} AND IsDelete = {3} AND InactiveDate = {4} AND IsMaternal = {5}", localPerson.PersonUid, patientRelationshipId, familyMemberName, false, null ,true);
            else if (whitelistPaternalRelations.Contains(relationshipSnomed))
                patientFamilyHistoryRow = patientFamilyHistoryFactory.FindFirst("PatientUid = {0} AND HxRelationshipUid = {1} AND Name = {2} AND IsDelete = {3} AND InactiveDate = {4} AND IsPaternal = {5}", localPerson.PersonUid, patientRelationshipId, familyMemberName, false, null, true);
            else
                patientFamilyHistoryRow = patientFamilyHistoryFactory.FindFirst("PatientUid = {0} AND HxRelationshipUid = {1} AND Name = {2} AND IsDelete = {3} AND InactiveDate = {4}", localPerson.PersonUid, patientRelationshipId, familyMemberName, false, null);
            return patientFamilyHistoryRow;
        }

        //Retrieves hx relationship by name and attempts to fallback to snomed if not found by name directly
        private ListHxRelationship GetHxRelationshipRow(ObjectContext oc, string relationshipName, string relationshipSnomed)
        {
            ListHxRelationshipFactory listHxRelationshipFactory = new ListHxRelationshipFactory(oc);
            // Lookups run from strictest to loosest: name and code together, then code, maternal
            // code, paternal code, and finally name alone. The first hit wins.
            ListHxRelationship foundFromName = listHxRelationshipFactory.FindFirst("Name = {0} AND SnomedConceptID = {1}", relationshipName, relationshipSnomed);
            if (foundFromName == null)
                foundFromName = listHxRelationshipFactory.FindFirst("SnomedConceptID = {0}", relationshipSnomed);
            if (foundFromName == null)
                foundFromName = listHxRelationshipFactory.FindFirst("MaternalSnomedConceptID = {0}", relationshipSnomed);
            if (foundFromName == null)
                foundFromName = listHxRelationshipFactory.FindFirst("PaternalSnomedConceptID = {0}", relationshipSnomed);
            if (foundFromName == null)
                foundFromName = listHxRelationshipFactory.FindFirst("Name = {0}", relationshipName);

            return foundFromName;
        }

        /// <summary>
        /// The disease is matched by exact name first, then by code through the description table.
        /// The first description whose uid matches DescriptionUid or FamilyHistoryDescriptionUid
        /// wins. The result is null when nothing matches.
        /// </summary>
        private ListDisease GetDiseaseRow(ObjectContext oc, string diseaseName, string diseaseSnomed)
        {
            //First try name match on disease
            ListDisease diseaseRow = new ListDiseaseFactory(oc).FindFirst("Name = {0}", diseaseName);
            if(diseaseRow == null)
            {
                //If Name fails, search descriptions with Snomed Code to retrieve DescriptionUid
                IEntityObjectList<MasterSnomedDescription> foundSnomedCodes = new MasterSnomedDescriptionFactory(oc).Find("conceptId", diseaseSnomed);
                foreach (MasterSnomedDescription description in foundSnomedCodes)
                {
                    //Use the descriptionUid to find the disease
                    ListDisease foundDisease = new ListDiseaseFactory(oc).FindFirst("DescriptionUid = {0} OR FamilyHistoryDescriptionUid = {1}", description.DescriptionUid, description.DescriptionUid);
                    if (foundDisease != null)
                        return foundDisease;
                }
            }
            // This is reached with either the name match or null.
            return diseaseRow;
        }
        
    }
}
