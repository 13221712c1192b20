using System;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageChangeRxData;
using Neo.Core;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        /// <summary>
        /// Why the pharmacy's change request can't be accepted with the alternative chosen (AcceptChangeRequestIndex):
        /// the checks of SelectRequestedChangeRx that fail for it, or String.Empty when it can be accepted.
        /// </summary>
        public static string ReasonAcceptNotAvailable(ObjectContext objectContext, ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (SelectRequestedChangeRx(objectContext, changeRxItem, changeRxItem.AcceptChangeRequestIndex, patientUid) != null)
            {
                return String.Empty;
            }
            return string.Join("; ", changeRxItem.ValidationErrors);
        }

        /// <summary>
        /// The ePrescribe status check as GenerateERxMessage asks for it: with bypassValidation the stored status is
        /// read without the checks being run again (the medication was validated when it was marked ready).
        /// </summary>
        public static bool ePrescribeStatus(RelVisitMedication rvm, bool bSet = true, bool includeReadyToPrescribe = true, bool bypassValidation = false)
        {
            return ePrescribeStatus(rvm, bSet && !bypassValidation, includeReadyToPrescribe);
        }
    }
}
