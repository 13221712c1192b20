/*
 * Turns visit filter criteria held as XML into a dynamic qualifier and fetches the matching rows
 * of the visit filter view. GetVisitListByFilter reads the criteria of a stored filter and passes
 * them to GetVisitList. GetVisitList calls Init to set the current user, builds the qualifier
 * through the static GetDynamicQualiferForVisitFilter, applies any row limit and loads the rows
 * into a new context. That returned context is kept in a field and disposed by Dispose, so callers
 * must finish with it before disposing the filter. The static builder can also be called on its
 * own with an explicit user uid.
 */
#region Using directives

using System;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Interfaces;
using Neo.Framework;
using System.Collections;
#endregion

namespace cyviRix.FrameworkBO.Util
{
    public class VisitFilter : IDisposable
    {
        #region Fields

        protected AccessControlFactory factoryAccessControl;
        /// <summary>
        /// Opened by Init on each GetVisitList call and released by Dispose.
        /// </summary>
        protected ObjectContext objectContext;
        /// <summary>
        /// The context that GetVisitList hands back; it stays owned by this filter and is disposed
        /// along with it.
        /// </summary>
        protected ObjectContext returnObjectContext;
        /// <summary>
        /// Supplies the user uid to the instance overload of the qualifier builder.
        /// </summary>
        protected Guid currentUserUid;

        #endregion

        #region Constructors

        public VisitFilter()
        {
        }
        #endregion

        #region Methods

        public ObjectContext GetVisitListByFilter(IDBContext dbContext, Guid filterUid, Guid userUid)
        {
            // This context serves only the filter lookup and is disposed once GetVisitList
            // returns; the fetched rows live in a separate context.
            using (ObjectContext objectContext = dbContext.GetObjectContext("ListFilter", true, null))
            {

                ListFilterFactory listFilterFactory = new ListFilterFactory(objectContext);

                ListFilter listFilter =
                    listFilterFactory.FindObject(filterUid);
                return GetVisitList(dbContext, listFilter.Criteria, userUid);

            }
        }

        public ObjectContext GetVisitList(IDBContext dbContext, string filterCriteria, Guid userUid)
        {
            int maxRows = 0;

            // Init must run before the qualifier is built so that the instance overload sees the
            // current user.
            Init(dbContext, userUid);

            DynamicQualifier dq = GetDynamicQualiferForVisitFilter(filterCriteria, out maxRows);
            FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ViewVisitFilter), true));
            // A maxRows of 0 leaves the fetch without a limit; any positive value from the
            // criteria becomes the fetch limit.
            if (maxRows > 0)
            {
                fetchSpec.FetchLimit = maxRows;
            }
            fetchSpec.Qualifier = dq.Qualifer;
            // The rows are loaded into a new context, which is returned to the caller and also
            // kept for Dispose.
            returnObjectContext = dbContext.GetObjectContext("GetVisitList", true, null);
            returnObjectContext.GetObjects(fetchSpec, false, GetObjectsRules.All, -1);

            return returnObjectContext;
        }

        protected void Init(IDBContext dbContext, Guid userUid)
        {
            
            objectContext = dbContext.GetObjectContext("GetVisitView_Internal", true, null);
            currentUserUid = userUid;
            factoryAccessControl = new AccessControlFactory(objectContext);            
        }

        /// <summary>
        /// Instance shortcut that supplies currentUserUid, so it gives the intended user only after
        /// Init has run.
        /// </summary>
        protected DynamicQualifier GetDynamicQualiferForVisitFilter(string filterCriteria, out int maxRows)
        {
            return GetDynamicQualiferForVisitFilter(filterCriteria, currentUserUid, out maxRows);
        }

        /// <summary>
        /// Each parser call appends the conditions for one filter field to dq, so all chosen
        /// criteria are combined on the one qualifier, and maxRows is read from the same XML.
        /// </summary>
        public static DynamicQualifier GetDynamicQualiferForVisitFilter(string filterCriteria, Guid currentUserUid, out int maxRows)
        {
            #region create and initalized objects
            DynamicQualifier dq = new DynamicQualifier();
            FilterXmlParser parser = new FilterXmlParser(filterCriteria);
            #endregion

            maxRows = parser.GetMaxRows();

            parser.GenerateFindQualifierWithMe(dq, "ProviderUid", "panelProvider", "findProvider", currentUserUid);
            parser.GenerateFindQualifierWithMe(dq, "RenderingProviderUid", "panelRenderingProvider", "findRenderingProvider", currentUserUid);
            parser.GenerateFindQualifierWithMe(dq, "LastModifiedByUid", "panelLastModifiedBy", "findLastModifiedUser", currentUserUid);

            parser.GenerateFindQualifier(dq, "ClinicalNoteTypeUid", "findClinicalNoteType");
            parser.GenerateFindQualifier(dq, "PatientUid", "findPatient");
            parser.GenerateFindQualifier(dq, "ServiceSiteUid", "findServiceSite");
            parser.GenerateFindQualifier(dq, "TranscriptionStatusUid", "findTranscriptionStatus");
            parser.GenerateFindQualifier(dq, "AppointmentStatusUid", "findAppointmentStatus");
            parser.GenerateFindQualifier(dq, "CalendarUid", "findCalendar");

            // Cosign and originating provider use the form that takes the current user only when
            // the XML holds the matching panel control; otherwise the plain find qualifier is used
            // for the same column.
            if (parser.XmlFilterCriteria.SelectSingleNode("//Control[@Name=\"panelCosignProvider\"]") != null)
            {
                parser.GenerateFindQualifierWithMe(dq, "CosignProviderUid", "panelCosignProvider", "findCosignProvider", currentUserUid);
            }
            else
            {
                parser.GenerateFindQualifier(dq, "CosignProviderUid", "findCosignProvider");
            }
            if (parser.XmlFilterCriteria.SelectSingleNode("//Control[@Name=\"panelOriginatingProvider\"]") != null)
            {
                parser.GenerateFindQualifierWithMe(dq, "CompletedProviderUid", "panelOriginatingProvider", "findCompletedProvider", currentUserUid);
            }
            else
            {
                parser.GenerateFindQualifier(dq, "CompletedProviderUid", "findCompletedProvider");
            }




            // Each radio group is an if/else chain, so if several options read as checked only the
            // first applies, and if none is checked no condition is added.
            if (parser.GetCheckbox("radioVisitIncomplete"))
            {
                #region radioVisitIncomplete
                dq.AppendCondition("IsCompleted", 0);
                #endregion
            }
            else if (parser.GetCheckbox("radioVisitComplete"))
            {
                #region prmRadioButtonVisitComplete
                dq.AppendCondition("IsCompleted", 1);
                #endregion
            }
            if (parser.GetCheckbox("prmRadioButtonVisitNoAppt"))
            {
                #region prmRadioButtonVisitNoAppt
                dq.AppendCondition("AppointmentUid", DynamicQualifier.ComparisonType.IsEqualTo, null);
                #endregion
            }
            else if (parser.GetCheckbox("prmRadioButtonVisitHasAppt"))
            {
                #region prmRadioButtonVisitHasAppt
                dq.AppendCondition("AppointmentUid", DynamicQualifier.ComparisonType.IsNotEqualTo, null);
                #endregion
            }
            // Waiting means not yet approved and a cosign provider is assigned, so rows with no
            // cosign provider are left out.
            if (parser.GetCheckbox("radioApprovalStatusWaiting"))
            {
                #region radioApprovalStatusWaiting
                dq.AppendCondition("IsApproved", DynamicQualifier.ComparisonType.IsNotEqualTo, 1);
                dq.AppendCondition("CosignProviderUid", DynamicQualifier.ComparisonType.IsNotEqualTo, null);
                #endregion
            }
            else if (parser.GetCheckbox("radioApprovalStatusApproved"))
            {
                #region radioApprovalStatusApproved
                dq.AppendCondition("IsApproved", 1);
                #endregion
            }
            if (parser.GetCheckbox("radioSuperbillStatusNotReady"))
            {
                #region radioSuperbillStatusNotReady

                dq.AppendCondition("SuperbillStatus", "Preliminary");
                #endregion
            }
            else if (parser.GetCheckbox("radioSuperbillStatusReadyToReview"))
            {
                #region radioSuperbillStatusReadyToReview
                dq.AppendCondition("SuperbillStatus", "Ready to Review");
                #endregion
            }
            else if (parser.GetCheckbox("radioSuperbillStatusReadyToSubmit"))
            {
                #region radioSuperbillStatusReadyToSubmit
                dq.AppendCondition("SuperbillStatus", "Ready to Submit");
                #endregion
            }

            #region Visit Type

            // Only Standard visits are shown by default; once any of the other four types is
            // checked, the list holds just the checked types, and Standard joins only if its own
            // box is checked. For example, Lab and Refill checked gives Lab Visit or Refill Visit.
            if (parser.GetCheckbox("typeStrikeOutCheckBox") || parser.GetCheckbox("typeLabCheckBox") || parser.GetCheckbox("typePrivateCheckBox") || parser.GetCheckbox("typeRefillCheckBox"))
            {
                ArrayList visitList = new ArrayList();

                if (parser.GetCheckbox("typeStrikeOutCheckBox")) visitList.Add("Strike Out");
                if (parser.GetCheckbox("typeLabCheckBox")) visitList.Add("Lab Visit");
                if (parser.GetCheckbox("typePrivateCheckBox")) visitList.Add("Private");
                if (parser.GetCheckbox("typeRefillCheckBox")) visitList.Add("Refill Visit");
                // Checking Standard alone does not reach this list; it takes the else branch,
                // which gives the same Standard-only result.
                if (parser.GetCheckbox("typeStandardCheckBox")) visitList.Add("Standard");

                dq.AppendMultipleOrCondition("VisitTypeName", DynamicQualifier.ComparisonType.IsEqualTo, visitList.ToArray());

            }
            else
            {
                dq.AppendCondition("VisitTypeName", "Standard");
            }

            #endregion

            // The date range from the _timespanDate control limits VisitDate.
            parser.GenerateTimespanQualifier(dq, "_timespanDate", "VisitDate");

            return dq;
        }


        #endregion
        #region IDisposable Members

        /// <summary>
        /// Releases both the working context from Init and the returned result context, and clears
        /// the fields so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (objectContext != null)
            {
                objectContext.Dispose();
                objectContext = null;
            }
            if (returnObjectContext != null)
            {
                returnObjectContext.Dispose();
                returnObjectContext = null;
            }
        }


        #endregion
    }
}
