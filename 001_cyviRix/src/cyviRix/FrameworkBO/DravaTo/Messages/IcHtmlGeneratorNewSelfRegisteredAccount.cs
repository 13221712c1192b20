/*
 * Builds the review html for a self-registered patient account received from the portal. The
 * object-context overload of GenerateHtml first picks a header. With more than one matched patient
 * guid, the header is a notice plus demographic links. When a local person is given, it is a link
 * to that person's demographics. Otherwise it is a plain accept-new-patient prompt. It then
 * compares the incoming account fields with the local person's current values in
 * GenerateDemographicsHtml and GenerateAddressHtml. Last, it appends the base class's error table
 * and changes table. One IcHtmlGenerationDetails instance is passed through every
 * CreateChangedItemHtml call, and its IsSuccess and GeneratedRowCount are what the result reports.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.Prm.BusinessObject;

/// <summary>
/// Builds an html string that contains a display of changes that are going to be made to an dravato account.
/// If this builder fails, each step in the build process may add to Errors, thus giving more indication to the user of the error
/// By not checking for IsSuccess when calling the function, the error tables are still shown in the gui, however the message shouldn't be automatically accepted in this scenario
/// </summary>
using cyviRix.FrameworkBO.InteliChart.Messages;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.DravaTo.Messages
{
    public class IcHtmlGeneratorNewSelfRegisteredAccount: IcHtmlGeneratorBase, IIcHtmlGenerator<NewSelfRegistrationDto>
    {
        /// <summary>
        /// AlertUserString and AcceptNewPatientString are joined with a space to form the header
        /// when no local person is given, and MatchedMultiplePatientsString heads the list of
        /// matched-patient links.
        /// </summary>
        private const string AlertUserString = "Received new self-registered patient from premium portal.";
        private const string AcceptNewPatientString = "Accept to add this patient to the system.";
        private const string UpdateExistingPatientString = "Accept to update the patient.";
        private const string MatchedMultiplePatientsString = "Matched to multiple patients, please fix the duplication and re-open the message.";

        /// <summary>
        /// Without an object context nothing can be matched, so no html is generated (as the other
        /// generators do).
        /// </summary>
        public IcGenerateHtmlResults GenerateHtml(Person localPerson, NewSelfRegistrationDto selfRegistrationDto)
        {
            IcHtmlGenerationDetails htmlGenerationDetails = new IcHtmlGenerationDetails();
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
        }

        public IcGenerateHtmlResults GenerateHtml(ObjectContext objectContext, Person localPerson, NewSelfRegistrationDto selfRegistrationDto)
        {
            IcHtmlGenerationDetails htmlGenerationDetails = new IcHtmlGenerationDetails();
            // The null-conditional sends a null dto and a dto without account data down the same
            // early return, with null html and zero rows.
            IcInteliChartAccountDto updateDto = selfRegistrationDto?.InteliChartAccountDto;
            if (updateDto == null)
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            string generalChangesHtml = "";
            StringBuilder selfRegistrationHtml = new StringBuilder("");

            // More than one matched guid takes precedence over localPerson, so two guids produce
            // the link list even when localPerson is set. Zero or one guid falls through to the
            // localPerson checks.
            if (selfRegistrationDto != null && selfRegistrationDto.MatchedPatientGuids != null && selfRegistrationDto.MatchedPatientGuids.Count > 1)
            {
                selfRegistrationHtml.Append(MatchedMultiplePatientsString);
                // The script include is emitted once, ahead of all the links, because each link's
                // onclick calls cyviRix.Common.NavigateToDemographic.
                selfRegistrationHtml.Append(AddLinkToPatientScript());
                foreach(var patientGuid in selfRegistrationDto.MatchedPatientGuids)
                {
                    //Link addressing, specifically handling the case where a message owns multiple patients (make separate links)
                    Person matchedPatient = new PersonFactory(objectContext).FindFirst("PersonUid = {0} and Inactive = 0", patientGuid);
                    // Guids with no active person are skipped because of the Inactive = 0 filter.
                    // The link list can therefore be shorter than the guid count, or empty,
                    // leaving only the notice.
                    if (matchedPatient == null)
                        continue;
                    // The link text is the external id followed by first and last name, and it is
                    // html-encoded inside CreateLinkToPatientDemographics.
                    string patientName = matchedPatient.PatientPerson.ExternalID + " " + matchedPatient.FirstName + " " + matchedPatient.LastName;
                    selfRegistrationHtml.Append(CreateLinkToPatientDemographics(patientGuid, patientName));
                }

            }
            else if (localPerson != null)
            {
                string matchedPatientAvailableMessage = "Received new self-registered patient from premium portal. Accept to update the patient.";
                selfRegistrationHtml.Append("<cyviRix External=\"cyviRix.Prm.Client.Web.External.Desktop.Common\" /><SCRIPT SRC=\"../cyviRix.js\" LANGUAGE=\"JavaScript\"></SCRIPT>");
                // In this branch the whole header text is the link, and it targets
                // localPerson.PersonUid.
                selfRegistrationHtml.Append("<a href='#' onclick='cyviRix.Common.NavigateToDemographic(\"" + localPerson.PersonUid.ToString() + "\")'>"+ matchedPatientAvailableMessage + "</a>");
            }
            else if (localPerson == null)
            {
                // A new patient gets plain header text with no link, since there is no person to
                // navigate to.
                selfRegistrationHtml.Append(AlertUserString + " " + AcceptNewPatientString);
            }
            // The field comparison runs in every header branch against whatever localPerson is.
            // When it is null, each current value is passed as null and the rows show only the
            // incoming values.
            generalChangesHtml = GenerateSelfRegisteredAccountHtml(objectContext, localPerson, updateDto, htmlGenerationDetails);
            // The error table comes before the changes table. Html is returned even when no change
            // rows were made, because the header text is always present.
            selfRegistrationHtml.Append(CreateErrorTableHtml(htmlGenerationDetails));
            selfRegistrationHtml.Append(CreateChangesTableHtml(generalChangesHtml));
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, selfRegistrationHtml.ToString(), htmlGenerationDetails.GeneratedRowCount);
        }

        /// <summary>
        /// Demographic rows come first and address rows after, concatenated into the body of a
        /// single changes table.
        /// </summary>
        private string GenerateSelfRegisteredAccountHtml(ObjectContext objectContext, Person localPerson, IcInteliChartAccountDto updateDto, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            StringBuilder accountChanges = new StringBuilder("");
            accountChanges.Append(GenerateDemographicsHtml(objectContext, localPerson, updateDto, htmlGenerationDetails));
            accountChanges.Append(GenerateAddressHtml(localPerson, updateDto, htmlGenerationDetails));
            return accountChanges.ToString();
        }

        /// <summary>
        /// A row is added only when the incoming value is non-blank, so blank incoming fields do
        /// not appear in the preview. Birth date compares the incoming string with the local date's
        /// short-date text.
        /// </summary>
        private string GenerateDemographicsHtml(ObjectContext objectContext, Person localPerson, IcInteliChartAccountDto updateDto, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            StringBuilder demographicChangesHtml = new StringBuilder("");
            if (!String.IsNullOrWhiteSpace(updateDto.FirstName))
                demographicChangesHtml.Append(CreateChangedItemHtml("First Name", localPerson?.FirstName, updateDto.FirstName, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.MiddleName))
                demographicChangesHtml.Append(CreateChangedItemHtml("Middle Name", localPerson?.MiddleName, updateDto.MiddleName, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.LastName))
                demographicChangesHtml.Append(CreateChangedItemHtml("Last Name", localPerson?.LastName, updateDto.LastName, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.BirthDate))
                demographicChangesHtml.Append(CreateChangedItemHtml("Birth Date", localPerson?.Birthdate.ToShortDateString(), updateDto.BirthDate, htmlGenerationDetails));
            ListGender listGender = GetListGender(objectContext, updateDto);
            // The gender row appears only when an active ListGender row has a non-blank ANSI code
            // matching the first letter of the incoming gender. The row shows the raw incoming
            // string, not the list row's name.
            if (listGender != null && !string.IsNullOrWhiteSpace(listGender.ANSICode))
                demographicChangesHtml.Append(CreateChangedItemHtml("Gender", localPerson?.Gender?.Name, updateDto.Gender, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.Phone))
                demographicChangesHtml.Append(CreateChangedItemHtml("Phone", localPerson?.Phone1?.PhoneNumber, updateDto.Phone, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.Email))
                demographicChangesHtml.Append(CreateChangedItemHtml("Email", localPerson?.Email1, updateDto.Email, htmlGenerationDetails));
            return demographicChangesHtml.ToString();
        }

        /// <summary>
        /// Current values are read from localPerson.Address1, and a null person or a null address
        /// yields null current values.
        /// </summary>
        private string GenerateAddressHtml(Person localPerson, IcInteliChartAccountDto updateDto, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            StringBuilder addressChangesHtml = new StringBuilder("");
            if (!String.IsNullOrWhiteSpace(updateDto.AddressLine1))
                addressChangesHtml.Append(CreateChangedItemHtml("Primary Address Address1", localPerson?.Address1?.Address1, updateDto.AddressLine1, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.AddressLine2))
                addressChangesHtml.Append(CreateChangedItemHtml("Primary Address Address2", localPerson?.Address1?.Address2, updateDto.AddressLine2, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.City))
                addressChangesHtml.Append(CreateChangedItemHtml("City", localPerson?.Address1?.City, updateDto.City, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.State))
                addressChangesHtml.Append(CreateChangedItemHtml("State", localPerson?.Address1?.State, updateDto.State, htmlGenerationDetails));
            if (!String.IsNullOrWhiteSpace(updateDto.Zip))
                addressChangesHtml.Append(CreateChangedItemHtml("Zip", localPerson?.Address1?.Zip, updateDto.Zip, htmlGenerationDetails));
            return addressChangesHtml.ToString();
        }

        private string CreateLinkToPatientDemographics(Guid PersonUid, string hyperLinkText)
        {
            // Each link starts with a line break so multiple links stack. Only the link text is
            // encoded, and the guid's default string form is hex digits and hyphens.
            return "<br>" + "<a href='#' onclick='cyviRix.Common.NavigateToDemographic(\"" + PersonUid.ToString() + "\")'>" + WebUtility.HtmlEncode(hyperLinkText) + "</a>";
        }

        private string AddLinkToPatientScript()
        {
            return "<cyviRix External=\"cyviRix.Prm.Client.Web.External.Desktop.Common\" /><SCRIPT SRC=\"../cyviRix.js\" LANGUAGE=\"JavaScript\"></SCRIPT>";
        }

        //Get listgender row that matches column and has value, if value is empty, return a new null
        private ListGender GetListGender(ObjectContext objectContext, IcInteliChartAccountDto updateDto)
        {
            if (String.IsNullOrWhiteSpace(updateDto.Gender))
                return null;
            // The lookup uses only the first character, so "Male" searches ANSICode "M". The blank
            // check above guarantees Substring has at least one character.
            return new ListGenderFactory(objectContext).FindFirst("ANSICode={0} and Inactive = 0", updateDto.Gender.Substring(0, 1));
        }
    }
}
