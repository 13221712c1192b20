/*
 * Turns a medical history update into HTML rows for its filled fields, returned as an
 * IcGenerateHtmlResults. Both public overloads lead to one private method. That method creates a
 * fresh IcHtmlGenerationDetails and builds row HTML for each filled field. It then wraps the rows
 * with the inherited error-table and changes-table helpers. The same details object is passed
 * through all these steps, so whatever they record on it sets the result's success flag and row
 * count.
 */
using System;
using System.Linq;
using System.Text;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Messages
{
    public class IcHtmlGeneratorMedicalHistory : IcHtmlGeneratorBase, IIcHtmlGenerator<MedicalHistoryUpdateDto>
    {
        #region Public Functions
        /// <summary>
        /// The context and person are not used; every overload ends in the same DTO-only method.
        /// </summary>
        public IcGenerateHtmlResults GenerateHtml(ObjectContext oc, Person localPerson, MedicalHistoryUpdateDto updateDto)
        {
            return GenerateHtml(localPerson, updateDto);
        }

        public IcGenerateHtmlResults GenerateHtml(Person localPerson, MedicalHistoryUpdateDto updateDto)
        {
            return GenerateHtml(updateDto);
        }
        #endregion

        #region Private Functions
        private IcGenerateHtmlResults GenerateHtml(MedicalHistoryUpdateDto updateDto)
        {
            var htmlGenerationDetails = new IcHtmlGenerationDetails();
            // A null DTO, or one with no filled fields, yields success with null HTML and zero
            // rows, because a fresh details object holds no errors.
            if (updateDto == null)
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            }

            StringBuilder errorHtml = new StringBuilder("");
            StringBuilder contentHtml = new StringBuilder("");

            contentHtml.Append(ProcessMedicalHistoryChanges(updateDto, htmlGenerationDetails));

            String emailContent = contentHtml.ToString();

            if (string.IsNullOrWhiteSpace(emailContent))
            {
                return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, null, 0);
            }
            // Despite its name, errorHtml ends up holding the error table followed by the changes
            // table.
            errorHtml.Append(CreateErrorTableHtml(htmlGenerationDetails));
            errorHtml.Append(CreateChangesTableHtml(emailContent));

            return new IcGenerateHtmlResults(htmlGenerationDetails.IsSuccess, errorHtml.ToString(), htmlGenerationDetails.GeneratedRowCount);
        }

        private string ProcessMedicalHistoryChanges(MedicalHistoryUpdateDto medicalHistoryFields, IcHtmlGenerationDetails htmlGenerationDetails)
        {
            var medicalHistoryHtml = new StringBuilder();

            // DateTime.MinValue is treated as an unset date; the old value passed to the row
            // helper is always empty.
            if (medicalHistoryFields.DiagnosisDate != DateTime.MinValue)
            {
                medicalHistoryHtml.Append(CreateChangedItemHtml("Onset Date", "", medicalHistoryFields.DiagnosisDate.ToShortDateString(), htmlGenerationDetails));
            }

            // Whitespace-only names are skipped because the check trims, but a name that passes is
            // written untrimmed.
            if (!String.IsNullOrEmpty(medicalHistoryFields.SourceDisease?.Trim()))
            {
                medicalHistoryHtml.Append(CreateChangedItemHtml("Name", "", medicalHistoryFields.SourceDisease, htmlGenerationDetails));
            }

            return medicalHistoryHtml.ToString();
        }
        #endregion
    }
}
