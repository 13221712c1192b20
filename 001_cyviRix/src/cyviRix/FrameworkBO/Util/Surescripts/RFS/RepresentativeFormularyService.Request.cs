using System;
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.RFS;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Surescripts.RFS;

namespace cyviRix.FrameworkBO.Util.Surescripts.RFS
{
    public partial class RepresentativeFormularyService
    {
        /// <summary>
        /// Asks the clearinghouse for the formulary of the medication the options describe and reads its benefit
        /// response into Response (completed); a failure leaves Response in error and is written to the error report.
        /// </summary>
        public RepresentativeFormularyService(IClientRuntimeContext clientRuntimeContext, PRMServerContext serverContext, ObjectContext context, OptionsDto optionsDto, INorsaviaClientUtil norsaviaClientUtil = null)
        {
            Response = new ResponseDto { Status = StatusEnum.processing };
            try
            {
                ListPharmacy pharmacy = optionsDto.PharmacyUid.HasValue ? new ListPharmacyFactory(context).FindObject(optionsDto.PharmacyUid.Value) : null;
                PatienteRxEligibility eligibility = optionsDto.PatienteRxEligibilityUid.HasValue ? new PatienteRxEligibilityFactory(context).FindObject(optionsDto.PatienteRxEligibilityUid.Value) : null;
                MessageType reply = SendBenefitRequest(serverContext, norsaviaClientUtil, _RequestType, _RequestAction, optionsDto);
                Response.ResponseID = reply?.Header?.MessageID;
                SetFormularyDetails(context, optionsDto, Response, reply?.Body?.Item as BenefitResponse, pharmacy, eligibility);
                Response.Status = StatusEnum.completed;
            }
            catch (Exception ex)
            {
                Response.Status = StatusEnum.error;
                logRFSToErrorReport(clientRuntimeContext, serverContext, ex.ToString());
            }
        }
    }
}
