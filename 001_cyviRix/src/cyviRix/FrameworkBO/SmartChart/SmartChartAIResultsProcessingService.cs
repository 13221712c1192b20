/*
 * Post-processes AI SOAP-note results and builds extra prompt text for a visit. ProcessSoapNoteDto
 * parses the note's confidence string with GetConfidenceValue, and only when the value is above 20
 * does it let the injected medication service replace the medication list.
 * AiCompletionsPreProcessing returns evaluation-and-management sentences about patient status and
 * place of service, and the mapped visit complexity decides whether any text is produced.
 */
using System;
using AppService.Core.Models.ValvivexAI.FND;
using AppService.Core.Models.EMCoder;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.FNC;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using cyviRix.FrameworkBO.Interfaces.SmartChart;
using Neo.Core;

namespace cyviRix.FrameworkBO.SmartChart
{
    public class SmartChartAIResultsProcessingService : ISmartChartAIResultsProcessingService
    {
        private readonly ISmartChartMedicationService _smartChartMedicationService;
        private readonly IAutoTypeMapper<VisitComplexity, EMCoderVisitComplexityDto> _visitComplexityMapper;

        public SmartChartAIResultsProcessingService(
            ISmartChartMedicationService smartChartMedicationService,
            IAutoTypeMapper<VisitComplexity, EMCoderVisitComplexityDto> visitComplexityMapper
        )
        {
            _smartChartMedicationService = smartChartMedicationService;
            _visitComplexityMapper = visitComplexityMapper;
        }

        public SoapNoteResponseDto ProcessSoapNoteDto(
            ObjectContext objectContext,
            ICurrentUserBase currentUser,
            Guid currentUserId,
            Visit visit,
            SoapNoteResponseDto soapNoteDto)
        {
            if (soapNoteDto.SoapNote == null)
            {
                return soapNoteDto;
            }

            // An empty or unparseable confidence string gives 0, so it falls under the threshold
            // below and the note comes back without medication processing.
            var confidenceNumber = GetConfidenceValue(soapNoteDto.SoapNote.ConfidenceLevel);

            // If the GPTResults Confidence Number is less than or equal to 20 assume the results are bad and return early
            if (confidenceNumber <= 20)
            {
                return soapNoteDto;
            }

            // The DTO is changed in place and the same instance is returned; the medication
            // service receives the current list, and its result overwrites that list.
            soapNoteDto.SoapNote.Medications = _smartChartMedicationService.ProcessMedList(
                objectContext, 
                currentUser,
                currentUserId, 
                visit, 
                soapNoteDto.SoapNote?.Medications);

            return soapNoteDto;
        }

        public string AiCompletionsPreProcessing(ObjectContext objectContext, 
                                                 ICurrentUserBase currentUser, 
                                                 Visit visit)
        {
            // Sections are appended to one string. With only the E&M section, the result is either
            // empty or starts with the leading space that section puts on its sentences.
            var returnString = "";
            returnString += EvaluationAndManagementPreprocessing(objectContext, currentUser, visit);
            return returnString;
        }

        #region Helpers

        private string EvaluationAndManagementPreprocessing(ObjectContext objectContext,
                                                            ICurrentUserBase currentUser, Visit visit)
        {
            var excludeFinancialCenterEM = currentUser.GetProperty<bool>("ExcludeFinancialCenterEM");
            var newPatient = FncUtilities.IsNewEMPatient(visit, objectContext, excludeFinancialCenterEM);
            string patientStatus = (newPatient) ? "a new" : "an established";
            string patientStateMessage = $" Evaluation and management coding should be for {patientStatus} patient.";

            EMCoderVisitComplexityDto visitComplexity = _visitComplexityMapper.Map(visit.VisitComplexityVisit);
            // Without a mapped visit complexity nothing is returned, not even the patient-status
            // sentence built above.
            if (visitComplexity == null)
            {
                return String.Empty;
            }

            // Runs before PlaceOfService is read below, so whatever this call leaves in
            // visitComplexity is what the enum check sees.
            FncUtilities.SetDefaultPlaceTypeOfService(visit.VisitComplexityVisit,
                                                      visitComplexity,
                                                      newPatient);

            // A value that is not a member of PlaceOfServiceTypes maps to Undefined instead of
            // being cast, and Undefined suppresses the place-of-service sentence.
            ListEMServiceSite.PlaceOfServiceTypes placeOfServiceType =
                Enum.IsDefined(typeof(ListEMServiceSite.PlaceOfServiceTypes), visitComplexity.PlaceOfService)
                    ? (ListEMServiceSite.PlaceOfServiceTypes)visitComplexity.PlaceOfService
                    : ListEMServiceSite.PlaceOfServiceTypes.Undefined;

            string placeOfServiceMessage = "";
            if (placeOfServiceType != ListEMServiceSite.PlaceOfServiceTypes.Undefined)
            {
                // The enum is interpolated by its member name, so the sentence ends with that name
                // and has no closing period.
                placeOfServiceMessage += $" Evaluation and management coding should be for a visit where the place of service is at a {placeOfServiceType}";
            }
            return patientStateMessage + placeOfServiceMessage;
        }

        private int GetConfidenceValue(string confidenceStr)
        {
            if (string.IsNullOrEmpty(confidenceStr))
                return 0;
            // Only the text before the first '%' is parsed: "85%" splits to "85" and gives 85,
            // while "85.5%" or "high" fail TryParse and leave 0.
            var confidenceArray = confidenceStr.Split('%');
            int.TryParse(confidenceArray[0], out var confidenceNumber);

            return confidenceNumber;
        }

        #endregion
    }
}
