/*
 * Builds an HTML review of primary identification data from the portal (name, birth date, gender,
 * address, driver license) set against the local Person record, plus identification images and a
 * patient photo. Three comparison steps add a row only when
 * IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue accepts the local and incoming pair. All
 * steps share one IcHtmlGenerationDetails, which later drives the error table, the warning
 * heading, the success flag and the row count. The image fragments are built separately and
 * appended after the changes table. The context-taking overload discards the context and forwards.
 */
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcHtmlGeneratorPrimaryIdentification : IcHtmlGeneratorBase,
        IIcHtmlGenerator<IcPrimaryIdentificationInfoDto>
    {
        public IcGenerateHtmlResults GenerateHtml(ObjectContext objectContext, Person localPerson,
            IcPrimaryIdentificationInfoDto updateDto)
        {
            return GenerateHtml(localPerson, updateDto);
        }

        /// <summary>
        /// A null person or DTO yields no HTML and zero rows. Otherwise the output order is error
        /// table, optional warning heading, changes table, identification image block, patient
        /// photo.
        /// </summary>
        public IcGenerateHtmlResults GenerateHtml(Person localPerson,
            IcPrimaryIdentificationInfoDto updateDto)
        {
            var htmlGenerationDetails = new IcHtmlGenerationDetails();
            
            // Guard clause for null inputs
            if (localPerson == null || updateDto == null)
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            }
            
            // This runs before any rows are generated, so only the state of the newly created
            // details object decides this early return with an empty string.
            if (!htmlGenerationDetails.IsSuccess)
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess,
                    string.Empty, htmlGenerationDetails.GeneratedRowCount);
            }

            // All three fragments are built before CreateErrorTableHtml reads
            // htmlGenerationDetails, so errors recorded while creating rows appear in the error
            // table and affect IsHtmlToShow.
            var demographicsHtml = GeneratePrimaryIdentificationHtml(localPerson, updateDto, htmlGenerationDetails);
            var primaryIdentificationImageHtml = CreatePrimaryIdentificationImageHtml(updateDto);
            var patientPhotoHtml = CreatePatientPhotoHtml(updateDto);

            // This is a starting size only: raw byte lengths plus 1000, while the Base64 text is
            // about four thirds longer, so the builder may grow.
            var totalCapacity = 1000;
            totalCapacity += updateDto.PrimaryIdentificationFrontImage?.Length ?? 0;
            totalCapacity += updateDto.PrimaryIdentificationBackImage?.Length ?? 0;
            totalCapacity += updateDto.PatientPhotoImage?.Length ?? 0;

            var htmlStringBuilder = new System.Text.StringBuilder(totalCapacity);
            htmlStringBuilder.Append(CreateErrorTableHtml(htmlGenerationDetails));
            
            if (IsHtmlToShow(htmlGenerationDetails, demographicsHtml, primaryIdentificationImageHtml, patientPhotoHtml))
            {
                htmlStringBuilder.Append("<h3>WARNING: Accepting changes will replace the patient information shown!</h3>");
            }

            htmlStringBuilder.Append(CreateChangesTableHtml(demographicsHtml));
            htmlStringBuilder.Append(primaryIdentificationImageHtml);
            htmlStringBuilder.Append(patientPhotoHtml);

            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, htmlStringBuilder.ToString(),
                htmlGenerationDetails.GeneratedRowCount);
        }

        /// <summary>
        /// Returns true only when no errors were recorded and at least one fragment has
        /// non-whitespace content. For example, an empty changes table with a front ID image still
        /// shows the warning, while any recorded error suppresses it whatever the content.
        /// </summary>
        private bool IsHtmlToShow(IcHtmlGenerationDetails generationDetails, string changesHtml,
            string primaryIdentificationImageHtml, string patientPhotoHtml)
        {
            return generationDetails.Errors.Count == 0 &&
                   (!string.IsNullOrWhiteSpace(changesHtml) ||
                    !string.IsNullOrWhiteSpace(primaryIdentificationImageHtml) ||
                    !string.IsNullOrWhiteSpace(patientPhotoHtml));
        }

        /// <summary>
        /// Demographics, address and driver license rows are concatenated in that order. All three
        /// write into the same details object, so row counts and errors accumulate across them.
        /// </summary>
        private string GeneratePrimaryIdentificationHtml(Person localPerson, IcPrimaryIdentificationInfoDto updateDto,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var htmlStringBuilder = new System.Text.StringBuilder(1000);

            htmlStringBuilder.Append(ProcessDemographicsChanges(localPerson, updateDto, htmlGenerationDetails));
            htmlStringBuilder.Append(ProcessAddressChanges(localPerson, updateDto, htmlGenerationDetails));
            htmlStringBuilder.Append(ProcessDriverLicenseChanges(localPerson, updateDto, htmlGenerationDetails));

            return htmlStringBuilder.ToString();
        }

        private string ProcessDemographicsChanges(Person localPerson, IcPrimaryIdentificationInfoDto updateDto,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var htmlStringBuilder = new System.Text.StringBuilder(1000);

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.FirstName, updateDto.FirstName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("First Name", localPerson.FirstName, updateDto.FirstName,
                    htmlGenerationDetails));
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.MiddleName, updateDto.MiddleName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Middle Name", localPerson.MiddleName, updateDto.MiddleName,
                    htmlGenerationDetails));
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.LastName, updateDto.LastName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Last Name", localPerson.LastName, updateDto.LastName,
                    htmlGenerationDetails));
            }

            // Dates are compared as short date strings, so only the calendar date matters. A local
            // birthdate of 1980-05-01 08:00 and an incoming 1980-05-01 give the same text and no
            // row. When the DTO has no date, no row is produced.
            if (updateDto.DateOfBirth.HasValue && localPerson.Birthdate.ToShortDateString() !=
                updateDto.DateOfBirth.Value.ToShortDateString())
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Birth Date",
                    localPerson.Birthdate.ToShortDateString(),
                    updateDto.DateOfBirth.Value.ToShortDateString(), htmlGenerationDetails));
            }

            // The incoming gender is resolved through the person's own Context, and a null result
            // skips the row. A local person with no gender is shown with an empty old value.
            var gender = IcMessagePrimaryIdentificationUtil.GetNewGender(localPerson.Context, updateDto);
            if (gender != null && IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(
                localPerson.Gender?.ANSICode, gender.ANSICode))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Gender",
                    localPerson.Gender?.ANSICode ?? string.Empty,
                    gender.ANSICode, htmlGenerationDetails));
            }

            return htmlStringBuilder.ToString();
        }

        /// <summary>
        /// Each field is compared with the person's Address1, which may be null; in that case ?.
        /// passes null to the comparison. The old value displayed is blanked to an empty string
        /// when it is null or whitespace.
        /// </summary>
        private string ProcessAddressChanges(Person localPerson, IcPrimaryIdentificationInfoDto updateDto,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var htmlStringBuilder = new System.Text.StringBuilder(500);

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.Address1,
                updateDto.AddressLine1))
            {
                var oldAddress1 = !string.IsNullOrWhiteSpace(localPerson.Address1?.Address1)
                    ? localPerson.Address1.Address1
                    : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("Primary Address Address1",
                    oldAddress1,
                    updateDto.AddressLine1, htmlGenerationDetails));
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(
                localPerson.Address1?.Address2, updateDto.AddressLine2))
            {
                var oldAddress2 = !string.IsNullOrWhiteSpace(localPerson.Address1?.Address2)
                    ? localPerson.Address1.Address2
                    : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("Primary Address Address2",
                    oldAddress2,
                    updateDto.AddressLine2, htmlGenerationDetails));
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.City,
                updateDto.City))
            {
                var oldCity = !string.IsNullOrWhiteSpace(localPerson.Address1?.City)
                    ? localPerson.Address1.City
                    : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("City",
                    oldCity,
                    updateDto.City, htmlGenerationDetails));
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.State,
                updateDto.State))
            {
                var oldState = !string.IsNullOrWhiteSpace(localPerson.Address1?.State)
                    ? localPerson.Address1.State
                    : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("State", oldState
                    , updateDto.State, htmlGenerationDetails));
            }

            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.Address1?.Zip,
                updateDto.ZipCode))
            {
                var oldZip = !string.IsNullOrWhiteSpace(localPerson.Address1?.Zip)
                    ? localPerson.Address1.Zip
                    : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("Zip", oldZip
                    , updateDto.ZipCode, htmlGenerationDetails));
            }

            return htmlStringBuilder.ToString();
        }

        private string ProcessDriverLicenseChanges(Person localPerson, IcPrimaryIdentificationInfoDto updateDto,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var htmlStringBuilder =
                new System.Text.StringBuilder(@"");

            // The incoming PrimaryIdentificationNumber is compared with the local driver license
            // number, and a blank local number is shown as empty.
            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.DriverLicenseNumber,
                updateDto.PrimaryIdentificationNumber))
            {
                var oldNumber =
                    !string.IsNullOrWhiteSpace(localPerson.DriverLicenseNumber)
                        ? localPerson.DriverLicenseNumber
                        : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("Driver License Number", oldNumber,
                    updateDto.PrimaryIdentificationNumber, htmlGenerationDetails));
            }


            // The DTO's State serves as the license state here as well as the address state above,
            // so one incoming state can produce both a State row and a Driver License State row.
            if (IcMessagePrimaryIdentificationUtil.IsNewNonEmptyValue(localPerson.DriverLicenseState,
                updateDto.State))
            {
                var oldState = !string.IsNullOrWhiteSpace(localPerson.DriverLicenseState)
                    ? localPerson.DriverLicenseState
                    : "";

                htmlStringBuilder.Append(CreateChangedItemHtml("Driver License State", oldState
                    , updateDto.State, htmlGenerationDetails));
            }

            return htmlStringBuilder.ToString();
        }

        /// <summary>
        /// Adds a Capture Date row with an empty old value when the DTO carries a capture date, and
        /// returns an empty string otherwise.
        /// </summary>
        private string ShowCaptureDate(IcPrimaryIdentificationInfoDto updateDto,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var htmlStringBuilder =
                new System.Text.StringBuilder(@"");

            if (updateDto.CapturedDate.HasValue)
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Capture Date", string.Empty ,
                    updateDto.CapturedDate.Value.ToShortDateString(), htmlGenerationDetails));
            }

            return htmlStringBuilder.ToString();
        }

        /// <summary>
        /// Front and back images share one padded div. Whichever image is appended first opens it,
        /// which is why each branch checks for an empty builder. The div is closed only if
        /// something was written, so with no images the result is an empty string.
        /// </summary>
        protected string CreatePrimaryIdentificationImageHtml(IcPrimaryIdentificationInfoDto updateDto)
        {
            var totalCapacity = 1000;
            totalCapacity += updateDto.PrimaryIdentificationFrontImage?.Length ?? 0;
            totalCapacity += updateDto.PrimaryIdentificationBackImage?.Length ?? 0;
            totalCapacity += updateDto.PatientPhotoImage?.Length ?? 0;

            var htmlStringBuilder = new System.Text.StringBuilder(totalCapacity);

            if (updateDto.PrimaryIdentificationFrontImage != null &&
                updateDto.PrimaryIdentificationFrontImage.Length > 0)
            {
                if(htmlStringBuilder.Length == 0)
                htmlStringBuilder.Append("<div style=\"padding: 15px 10px;\">");

                htmlStringBuilder.Append(CreateImageHtml(Convert.ToBase64String(updateDto.PrimaryIdentificationFrontImage), "Driver License Front Image", updateDto.PrimaryIdentificationFrontImageContentType));
            }

            if (updateDto.PrimaryIdentificationBackImage != null &&
                updateDto.PrimaryIdentificationBackImage.Length > 0)
            {
                if (htmlStringBuilder.Length == 0)
                    htmlStringBuilder.Append("<div style=\"padding: 15px 10px;\">");

                htmlStringBuilder.Append(CreateImageHtml(Convert.ToBase64String(updateDto.PrimaryIdentificationBackImage), "Driver License Back Image", updateDto.PrimaryIdentificationBackImageContentType));
            }

            if (htmlStringBuilder.Length > 0)
                htmlStringBuilder.Append("</div>");

            var primaryIdentificationImageHtml = htmlStringBuilder.ToString();
            return primaryIdentificationImageHtml;
        }

        /// <summary>
        /// Only a null photo is skipped; a zero-length array still reaches CreateImageHtml with an
        /// empty Base64 string. The photo is not wrapped in the padded div used for the
        /// identification images.
        /// </summary>
        private string CreatePatientPhotoHtml(IcPrimaryIdentificationInfoDto updateDto)
        {
            if (updateDto.PatientPhotoImage == null) return string.Empty;

            return CreateImageHtml(Convert.ToBase64String(updateDto.PatientPhotoImage),
                "Patient Photo", updateDto.PatientPhotoImageContentType);
        }
    }
}
