using System;
using System.Linq;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FNC
{
    public class ObservationOrderStatusChecker : IObservationOrderStatusChecker
    {
        /// <summary>
        ///     Determines whether the order can be removed.
        /// </summary>
        /// <param name="objObservationOrder">The observation order.</param>
        /// <returns>
        ///     <c>true</c> if [can remove] [the specified observation order]; otherwise, <c>false</c>.
        /// </returns>
        public bool CanRemove(ObservationOrder objObservationOrder)
        {
            // A null order is treated as not removable rather than throwing.
            if (objObservationOrder == null)
            {
                return false;
            }

            // Any recorded result value, attachment group or HL7 message ties the order to data
            // that removal would orphan, so each one blocks it.
            if (objObservationOrder.ObservationValueObservationOrder != null && objObservationOrder.ObservationValueObservationOrder.Count > 0)
            {
                return false;
            }

            if (objObservationOrder.RelAttachmentGroupObservationOrder != null && objObservationOrder.RelAttachmentGroupObservationOrder.Count > 0)
            {
                return false;
            }

            if (objObservationOrder.MessageHL7ObservationOrder != null && objObservationOrder.MessageHL7ObservationOrder.Count > 0)
            {
                return false;
            }

            // Status IDs above 2 always block removal, whatever the accession number.
            if (objObservationOrder.ResultStatusID > 2)
            {
                return false;
            }

            // Status 2 blocks removal only once an accession number exists; statuses 0 and 1 pass
            // on this check.
            if ((objObservationOrder.ResultStatusID > 1) && !string.IsNullOrEmpty(objObservationOrder.CyvirixAccessionNumber))
            {
                return false;
            }

            // Checked last, so a cancelled order with a low status ID is still refused.
            if (objObservationOrder.ObservationOrderResultStatusUid == ObservationOrder.LIST_OBSERVATION_ORDER_RESULT_STATUS_CANCELLED)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets lab observation order if the lab order is leftover with a checked flow step.
        /// </summary>
        /// <param name="visit">The visit.</param>
        /// <param name="visitProcedure">The visit procedure.</param>
        /// <returns>An object that contains the lab order.</returns>
        public ObservationOrder GetObservationOrderIfNotPerformedLabOrder(Visit visit, VisitProcedure visitProcedure)
        {
            // Only procedures linked to at least one laboratory order procedure can have generated
            // lab orders; others return null without a query.
            if (visitProcedure.Procedure != null && visitProcedure.Procedure.RelProcedureLaboratoryOrderProcedure != null && visitProcedure.Procedure.RelProcedureLaboratoryOrderProcedure.Count > 0)
            {
                var allObservationOrders = visit.Context.FetchEntityList("LoadGeneratedLabOrdersByVisit", new object[] { "@p_VisitUid", visit.VisitUid });

                // The performed check does not depend on the order, so a performed procedure
                // always yields null; otherwise the first order for this visit procedure is
                // returned.
                return allObservationOrders?.Cast<ObservationOrder>().FirstOrDefault(oo => (oo.VisitProcedureUid == visitProcedure.VisitProcedureUid) && !visitProcedure.IsPerformed);
            }

            return null;
        }

        /// <summary>
        /// Has the Observation Order transaction been shipped?
        /// </summary>
        /// <param name="oo">Observation Order Transaction</param>
        /// <returns>TRUE if order has been shipped, FALSE if not</returns>
        public bool HasShipped(ObservationOrder oo)
        {
            // Status -1 counts as shipped as well as any status of 2 or more; 0 and 1 do not.
            var labResultStatusChanged = oo.ResultStatusID >= 2 || oo.ResultStatusID == -1;

            return labResultStatusChanged;
        }

        /// <summary>
        /// Does the lab allow the interface to make cancel requests on its behalf?
        /// </summary>
        /// <param name="oo">The observation order.</param>
        /// <returns>TRUE lab will accept cancel requests, FALSE they are not.</returns>
        public bool DoesLabAllowCancelOrders(ObservationOrder oo)
        {
            // The empty-GUID check runs before Laboratory is read, so an order with no laboratory
            // returns false.
            return oo != null && !(oo.LaboratoryUid == Guid.Empty) && oo.Laboratory.AllowCancelOrders;
        }
    }
}
