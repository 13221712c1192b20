/*
 * Declares operations over superbills identified by Guid: formatting one into a request buffer,
 * scrubbing its codes against a remote endpoint, processing the XML response, and reporting
 * progress and status. Nine of its eighteen members take a Neo ObjectContext as their last
 * argument, so the context is supplied and owned by the caller rather than held by the service.
 */
using System;
using System.Web;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.Financials.Interfaces
{
    public interface IEmedixCodeValidationService
    {
        Object StartRegularOne(Object[] parameters);

        /// <summary>
        /// Any implementation that returns normally must assign the out FormattedCompliance, and
        /// params lets callers pass arguments one by one without building an array.
        /// </summary>
        String StartSecureOne(out String FormattedCompliance, params Object[] parameters);

        String CallContentSource(String contentSourceAQN,
                                  String fieldsDesired,
                                  Guid uid,
                                  String data,
                                  String passthruParms,
                                  ObjectContext oc);

        void CreateSendComplianceRequests(String data);

        bool ErrorLevelCausesReset(String errorLevel);

        void FormatSuperbill(Guid superbillUid, ref String requestBuffer, ObjectContext oc);

        bool GetInformationResponseSetting(ObjectContext oc);

        void GetProductParameters(ObjectContext oc);

        String GetSuperbillStatusName(Guid superbillStatusUid, ObjectContext oc);

        String ProcessClaim(Guid superbillUid, ObjectContext oc);

        void ProcessClaims(Guid[] superbillUids, ObjectContext oc);

        void ProcessResponse(Guid superbillUid, String xmlText, ObjectContext oc);

        Guid[] RemoveSuperbillsWithOnlyDontClaim(Guid[] superbillUids, ObjectContext oc);

        /// <summary>
        /// strError is ref, so callers must initialize it before the call and read it back
        /// afterwards; FormattedCompliance is out and comes back alongside the returned string.
        /// </summary>
        String ScrubCodes(String requestBuffer,
                           String strUrl,
                           String strUser,
                           String strPassword,
                           ref String strError,
                           out String FormattedCompliance);

        void SetProgress(int stepNumber, String message, out int percentCompleted);

        void SetWarningBoundary(String setting);

        void SetStatusChangeBoundary(String setting);

        String TranslateErrorLevel(System.Xml.XmlNode error);
    }
}
