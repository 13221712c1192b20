/*
 * Manages the link records between insurance plans and providers stored as
 * RelInsurancePlanProviderInNetworkStatus objects. A view id sets the direction: with
 * "ViewProvider" the given id is a provider and the linked ids are plans, and with any other id it
 * is the reverse. GetUidNamings supplies the two column names for that choice. Reads, replacements
 * and deletions all work through the caller's ObjectContext.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Networks;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Networks
{
    public class NetworksService : INetworksService
    {
        public CommandResult DeleteAllNetworksRelations(ObjectContext objectContext)
        {
            // Loading happens outside the try, so a failing load throws to the caller instead of
            // returning a Failure.
            var allRelations = new RelInsurancePlanProviderInNetworkStatusFactory(objectContext).FindAllObjects();

            try
            {
                foreach (var relation in allRelations)
                {
                    relation.Delete();
                }

                objectContext.SaveChanges();
            }
            catch (Exception e)
            {
                // Any failure while deleting or saving discards every pending change in the
                // context, including changes the caller made earlier, and returns the exception
                // message.
                objectContext.RejectChanges();
                return CommandResult.Failure(e.Message);
            }

            return CommandResult.Success();
        }

        public CommandResult<IEnumerable<Guid>> GetNetworksRelationsList(string id, ObjectContext objectContext, Guid itemPk)
        {
            // Any id other than "ViewProvider", null included, selects the plan-side view.
            var selModeProvider = id == "ViewProvider";
            // The first name is the column matched against the given id, and the second is the
            // column whose values are returned; the tuple names describe only the non-provider
            // view.
            var (insurancePlanUidName, providerUidName) = GetUidNamings(selModeProvider);

            var qualifierProvider = new DynamicQualifier();
            qualifierProvider.AppendCondition(insurancePlanUidName, itemPk);

            var allRelations = new RelInsurancePlanProviderInNetworkStatusFactory(objectContext).Find(qualifierProvider.Qualifer);

            var relatedIds = new List<Guid>();

            if (allRelations != null)
            {
                foreach (var relation in allRelations)
                {
                    // For plan P linked to providers A and B, the result is [A, B]; a null result
                    // from Find yields an empty list.
                    relatedIds.Add(relation.GetProperty<Guid>(providerUidName));
                }
            }

            return CommandResult.Success(relatedIds.AsEnumerable());
        }

        /// <summary>
        /// Makes the links of targetId match selectedIds exactly but never calls SaveChanges, so
        /// deletions and new links stay pending in objectContext until the caller saves. Example:
        /// current links {A, B} and selection {B, C} delete A, keep B and create C.
        /// </summary>
        public CommandResult UpdateNetworksRelations(string id, ObjectContext objectContext, Guid targetId, IEnumerable<Guid> selectedIds)
        {
            var selModeProvider = id == "ViewProvider";
            var (insurancePlanUidName, providerUidName) = GetUidNamings(selModeProvider);

            // Materialized once because it is searched for every current relation; a null
            // selectedIds throws here.
            var selectedIdsList = selectedIds.ToList();
            var objectFactory = new RelInsurancePlanProviderInNetworkStatusFactory(objectContext);
            var currentRelations = objectFactory.Find($"{insurancePlanUidName} = {{0}}", targetId);

            foreach (var relation in currentRelations)
            {
                if (!selectedIdsList.Contains(relation.GetProperty<Guid>(providerUidName)))
                {
                    relation.Delete();
                }
            }

            foreach (var targetFk in selectedIdsList)
            {
                if (currentRelations.FindFirst($"{providerUidName} = {{0}}", targetFk) == null)
                {
                    var newRelation = objectFactory.CreateObject();
                    newRelation.SetProperty(insurancePlanUidName, targetId);
                    newRelation.SetProperty(providerUidName, targetFk);
                }
            }

            return CommandResult.Success();
        }

        private (string insurancePlanUidName, string providerUidName) GetUidNamings(bool selModeProvider)
        {
            return selModeProvider
                ? (nameof(RelInsurancePlanProviderInNetworkStatus.ProviderUid), nameof(RelInsurancePlanProviderInNetworkStatus.InsurancePlanUid))
                : (nameof(RelInsurancePlanProviderInNetworkStatus.InsurancePlanUid), nameof(RelInsurancePlanProviderInNetworkStatus.ProviderUid));
        }
    }
}
