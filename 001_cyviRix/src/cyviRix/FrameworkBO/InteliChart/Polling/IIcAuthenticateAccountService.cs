/*
 * Declares accepting a patient account authentication DTO together with its diagnostic details,
 * and building transacted identifier parameters for a patient Guid.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public interface IIcAuthenticateAccountService
    {
        void Accept(ObjectContext objectContext, IcPatientAccountAuthenticationDto icAccountAuthenticationDto, DiagnosticDetails diagnosticDetails);
        IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid patientUid);
    }
}
