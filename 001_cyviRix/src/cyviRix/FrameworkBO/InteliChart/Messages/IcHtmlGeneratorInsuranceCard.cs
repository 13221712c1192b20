/*
 * Builds an HTML notice for insurance card data received from the portal and shown for a local
 * patient. GenerateHtml renders one changed-item row per populated field through
 * GenerateInsuranceCardHtml. A single IcHtmlGenerationDetails is shared by every step, so whatever
 * row creation records there feeds the error table, the success flag and the row count returned.
 * With no errors it adds a link to the patient's demographics, then the changes table, then the
 * front and back card images as Base64. The two-argument overload forwards with a null context.
 */
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcHtmlGeneratorInsuranceCard : IcHtmlGeneratorBase,
        IIcHtmlGenerator<IcInsuranceCardInfoDto>
    {
        /// <summary>
        /// A null person or DTO yields no HTML and zero rows. Otherwise the output order is error
        /// table, optional demographics link, changes table, front image, back image.
        /// </summary>
        public IcGenerateHtmlResults GenerateHtml(ObjectContext objectContext, Person localPerson,
            IcInsuranceCardInfoDto updateDto)
        {
            var htmlGenerationDetails = new IcHtmlGenerationDetails();

            // Guard clause for null inputs
            if (localPerson == null || updateDto == null)
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            }

            // Rows are built before the error table so that errors recorded into
            // htmlGenerationDetails during row creation are present when CreateErrorTableHtml and
            // the Errors check read it.
            var insuranceCardHtml = GenerateInsuranceCardHtml(updateDto, htmlGenerationDetails);

            // This is only a starting size: 1000 plus the raw image byte counts. Base64 text is
            // about four thirds longer, so a 3000-byte front image becomes 4000 characters, and
            // the builder grows past the hint as needed.
            var totalCapacity = 1000;
            totalCapacity += updateDto.InsuranceCardFrontImage?.Length ?? 0;
            totalCapacity += updateDto.InsuranceCardBackImage?.Length ?? 0;

            var htmlStringBuilder = new System.Text.StringBuilder(totalCapacity);
            htmlStringBuilder.Append(CreateErrorTableHtml(htmlGenerationDetails));

            if (htmlGenerationDetails.Errors.Count == 0)
            {
                // insurance add successfull. provide patient opdate link
                htmlStringBuilder.Append("<cyviRix External=\"cyviRix.Prm.Client.Web.External.Desktop.Common\" /><SCRIPT SRC=\"../cyviRix.js\" LANGUAGE=\"JavaScript\"></SCRIPT>");

                var messageUnacceptedText = "Insurance information received from portal, please update patient account.";
                // PersonUid is embedded as a quoted string argument to
                // cyviRix.Common.NavigateToDemographic in the link's onclick; the markup just
                // before it references ../cyviRix.js.
                htmlStringBuilder.Append("<a href='#' onclick='cyviRix.Common.NavigateToDemographic(\"" + localPerson.PersonUid.ToString() + "\")'>" + messageUnacceptedText + "</a>");
            }

            htmlStringBuilder.Append(CreateChangesTableHtml(insuranceCardHtml));

            // Each side is appended only when present and non-empty, with no caption and with that
            // side's content type from the DTO.
            if (updateDto.InsuranceCardFrontImage != null &&
                updateDto.InsuranceCardFrontImage.Length > 0)
            {
                htmlStringBuilder.Append(CreateImageHtml(Convert.ToBase64String(updateDto.InsuranceCardFrontImage), null, updateDto.FrontImageContentType));
            }

            if (updateDto.InsuranceCardBackImage != null &&
                updateDto.InsuranceCardBackImage.Length > 0)
            {
                htmlStringBuilder.Append(CreateImageHtml(Convert.ToBase64String(updateDto.InsuranceCardBackImage), null, updateDto.BackImageContentType));
            }

            
            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, htmlStringBuilder.ToString(),
                htmlGenerationDetails.GeneratedRowCount);
        }

        public IcGenerateHtmlResults GenerateHtml(Person localPerson,
            IcInsuranceCardInfoDto changesDto)
        {
            // The three-argument overload never reads the context, so null is passed.
            return GenerateHtml(null, localPerson, changesDto);
        }

        /// <summary>
        /// No local values are compared here, so every row gets an empty old value. A row appears
        /// only for a non-empty string or a date that has a value, and dates use ToShortDateString
        /// in the current culture.
        /// </summary>
        private string GenerateInsuranceCardHtml(IcInsuranceCardInfoDto updateDto,
            IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var htmlStringBuilder = new System.Text.StringBuilder(@"");

            if (!string.IsNullOrEmpty(updateDto.InsuranceProviderName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Insurance Provider Name", "", updateDto.InsuranceProviderName,
                 htmlGenerationDetails));
            }

            if (!string.IsNullOrEmpty(updateDto.GroupNumber))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Group Number", "", updateDto.GroupNumber,
                 htmlGenerationDetails));
            }

            if (!string.IsNullOrEmpty(updateDto.PlanNumber))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Plan Number", "", updateDto.PlanNumber,
                 htmlGenerationDetails));
            }

            if (!string.IsNullOrEmpty(updateDto.PrimaryInsuredName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Primary Insured Name", "", updateDto.PrimaryInsuredName,
                 htmlGenerationDetails));
            }

            if (!string.IsNullOrEmpty(updateDto.MemberID))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Member ID", "", updateDto.MemberID,
                 htmlGenerationDetails));
            }

            if (updateDto.EffectiveDate.HasValue)
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Effective Date", "", updateDto.EffectiveDate.Value.ToShortDateString(),
                 htmlGenerationDetails));
            }

            if (updateDto.CapturedDate.HasValue)
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Captured Date", "", updateDto.CapturedDate.Value.ToShortDateString(),
                 htmlGenerationDetails));
            }

            if (!string.IsNullOrEmpty(updateDto.PolicyHolderFirstName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Policy Holder First Name", "", updateDto.PolicyHolderFirstName,
                 htmlGenerationDetails));
            }

            if (!string.IsNullOrEmpty(updateDto.PolicyHolderLastName))
            {
                htmlStringBuilder.Append(CreateChangedItemHtml("Policy Holder Last Name", "", updateDto.PolicyHolderLastName,
                 htmlGenerationDetails));
            }

            return htmlStringBuilder.ToString();
        }
    }
}
