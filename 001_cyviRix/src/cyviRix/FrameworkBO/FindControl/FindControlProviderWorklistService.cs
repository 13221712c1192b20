/*
 * Filters a provider worklist after it is loaded. The ViewProvider rows are matched to Provider
 * records by PersonUid, and each provider is checked with the delegate security service. Only the
 * ViewProvider rows of providers allowed to create prescriptions as EMR provider are returned.
 */
using AppService.Frameworks.Core.Mappers;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System.Linq;

namespace cyviRix.FrameworkBO.FindControl
{
    public class FindControlProviderWorklistService : FindControlBaseService
    {
        private readonly IDelegateSecurityService _delegateSecurityService;
        public FindControlProviderWorklistService(ListFindControlBehavior findControlBehavior, IAutoTypeMapper<ListFindControlBehavior, AppService.Core.Models.FindControl.FindControlUIBehaviorDto> uiBehaviorMapper, IDelegateSecurityService delegateSecurityService) : base(findControlBehavior, uiBehaviorMapper)
        {
            _delegateSecurityService = delegateSecurityService;
        }

        public override IEntityObjectList CustomListAction(Neo.Core.ObjectContext objectContext, IEntityObjectList list)
        {
            var providers = new EntityObjectList<Provider>();
            FetchSpecification fsProviders = new FetchSpecification(typeof(Provider));
            var providerDqProviders = new DynamicQualifier();
            // Every entry of the incoming list must be a ViewProvider, or Cast fails when it is
            // enumerated.
            providerDqProviders.AppendMultipleOrCondition(Provider.ColumnNames.PersonUid, list.Cast<ViewProvider>().Select(viewProvider => viewProvider.PersonUid).ToArray());
            fsProviders.Qualifier = providerDqProviders.Qualifer;
            var foundProviders = objectContext.GetObjects(fsProviders);
            foreach (Provider providerObject in foundProviders)
            {
                if(_delegateSecurityService.CanCreatePrescriptionAsEmrProvider(providerObject))                    
                {
                    providers.Add(providerObject);
                }
            }

            var returnList = new EntityObjectList<ViewProvider>();

            // The result follows the order of the fetched providers, not the input list, and a
            // person with several qualifying Provider records is added once per record.
            foreach (var provider in providers)
            {
                var person = list.FindObject(provider.PersonUid);
                returnList.Add(person); 
            }
            return returnList;
        }

    }
}
