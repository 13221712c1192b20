/*
 * Chooses a provider for a patient. It first tries the rendering provider of the patient's most
 * recent qualifying IsEM visit, then the patient's own assigned provider. Each candidate is used
 * only if it is active and resolves to a UserPRM record. Otherwise the method returns null.
 */
using Neo.Core;
using cyviRix.Prm.BusinessObject;

using Neo;

namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    public class AidlPatientProviderService : IAidlPatientProviderService
    {
        /// <summary>
        /// If the visit's provider is inactive or has no UserPRM record, the method falls through
        /// to the patient's provider rather than returning null straight away.
        /// </summary>
        public UserPRM LookForPatientProvider(ObjectContext objectContext, Patient patient)
        {
            var lastEMVisit = GetLastEMVisit(objectContext, patient);

            if (lastEMVisit != null && lastEMVisit.RenderingProvider != null && !lastEMVisit.RenderingProvider.Inactive)
            {
                // The provider's PersonUid is loaded as a UserPRM. A null result means that person
                // has no user record.
                var provider = objectContext.GetObjectFromTable<UserPRM>(lastEMVisit.RenderingProvider.PersonUid, ObjectContext.LoadRules.None);
                if (provider != null)
                {
                    return provider;
                }
            }

            if (patient.Provider != null && !patient.Provider.Inactive)
            {
                var provider = objectContext.GetObjectFromTable<UserPRM>(patient.Provider.PersonUid, ObjectContext.LoadRules.None);
                if (provider != null)
                {
                    return provider;
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the newest visit for the patient that is marked IsEM, has a rendering provider,
        /// and whose visit type is either null or not one of four excluded system visit types.
        /// </summary>
        private Visit GetLastEMVisit(ObjectContext objectContext, Patient patient)
        {
            var factory = new VisitFactory(objectContext);
            var fs = new FetchSpecification(factory.EntityMap);
            var dq = new Neo.Core.Qualifiers.DynamicQualifier();
            dq.AppendCondition("PatientUid", patient.PersonUid);

            dq.AppendCondition("IsEM", true);
            dq.AppendCondition("RenderingProviderUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals, null);

            // The grouping forms the condition: visit type is null, OR (it is not strike-out AND
            // not private AND not lab AND not refill).
            dq.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.Or);
            dq.AppendCondition("VisitTypeUid", null);
            dq.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.And);
            dq.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_StrikeOut);
            dq.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_Private);
            dq.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_Lab);
            dq.AppendCondition("VisitTypeUid", Neo.Core.Qualifiers.DynamicQualifier.ComparisonType.NotEquals, SystemGuid.VisitType_Refill);
            dq.EndGroupCondition();
            dq.EndGroupCondition();
            fs.Qualifier = dq.Qualifer;

            // Sorting newest first together with a fetch limit of 1 makes the single returned row
            // the latest qualifying visit.
            fs.SortOrderings = new PropertyComparer[]
            {
                new PropertyComparer("VisitDate", SortDirection.Descending)
            };

            fs.FetchLimit = 1;

            var visits = factory.Find(fs);
            if (visits.Count > 0)
            {
                return visits[0];
            }

            return null;
        }
    }
}
