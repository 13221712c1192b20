/*
 * Declares shared plumbing for electronic prior authorization. It covers checks on a patient
 * medication, a user and a license, and detection of test mode. It also fetches a token, a process
 * list and a work list from Surescripts through a PRMServerContext, and formats error messages.
 */
using System;
using System.Collections.Generic;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Util
{
    public interface IEpaCommonServiceBase
    {
        bool IsActiveForEpa(RelPatientMedication relPatientMedication, DateTime? currentVisitDate = null);

        bool Inactive(ICurrentUserBase currentUser);

        bool IsValidEpaLicense(ICurrentUserBase currentUser);

        /// <summary>
        /// A settable INorsaviaClientUtil property, so callers can replace the client utility an
        /// implementation uses.
        /// </summary>
        INorsaviaClientUtil NorsaviaClientUtil { get; set; }

        bool IsTestMode(ObjectContext objectContext);

        EPAAuthTokenMessage GetTokenFromSurescripts(
            PRMServerContext serverContext,
            string customerNumber,
            ICurrentUserBase currentUser,
            AcceleratorTypes acceleratorType,
            IList<string> providerSPIs,
            string patientID,
            string subscriberID,
            string payorID,
            string providerSPI);

        PAProcessesMessage GetProcessesList(
            PRMServerContext serverContext,
            string customerNumber,
            bool isTestMode,
            string externalID,
            string providerSPI);

        string GetSureScriptsProviderID(
            Provider p, Guid? serviceSiteUid);

        string UrlWorkList(ICurrentUserBase currentUser, ObjectContext objectContext);

        /// <summary>
        /// Returns void and takes an MMPASummaryMessage, so any result must come back through that
        /// message or through side effects.
        /// </summary>
        void GetWorkList(
            PRMServerContext serverContext,
            MMPASummaryMessage msg,
            string subscriberID,
            string payorID,
            string providerSPI,
            AcceleratorTypes acceleratorType);

        /// <summary>
        /// Two formatters for an error message string, one of them named for HTML output.
        /// </summary>
        string HTMLErrorMsg(string errorMsg);

        string ErrorMessage(string errorMsg);
    }
}
