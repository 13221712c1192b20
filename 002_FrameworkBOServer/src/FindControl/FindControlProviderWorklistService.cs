/*
 * Filters a provider list down to the providers the delegate security service allows to create
 * prescriptions as an EMR provider. It loads a Provider for each listed PersonUid, checks each
 * one, and maps the approved providers back to their original ViewProvider rows.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using System.Linq;

namespace FrameworkBO.Server.FindControl
{
    public class FindControlProviderWorklistService : FindControlBaseService
    {
        private readonly IDelegateSecurityService _delegateSecurityService;
		
        public FindControlProviderWorklistService(
			FindControlBaseServiceDependencies dependencies,
            IDelegateSecurityService delegateSecurityService
        ) : base(dependencies)
        {
            _delegateSecurityService = delegateSecurityService;
        }

        public override IEntityObjectList CustomListAction(ObjectContext objectContext, IEntityObjectList list)
        {
            var authorizedProviders = new EntityObjectList<Provider>();

            var fs = new FetchSpecification(typeof(Provider));
            var dq = new DynamicQualifier();
            // The Cast throws InvalidCastException if any list item is not a ViewProvider.
            dq.AppendMultipleOrCondition("PersonUid", list.Cast<ViewProvider>().Select(viewProvider => viewProvider.PersonUid).ToArray());
            fs.Qualifier = dq.Qualifer;

            // Output order follows this fetch, not the order of the incoming list.
            foreach (Provider iProvider in objectContext.GetObjects(fs))
            {
                if (_delegateSecurityService.CanCreatePrescriptionAsEmrProvider(iProvider))
                {
                    authorizedProviders.Add(iProvider);
                }
            }

            var returnProviders = new EntityObjectList<ViewProvider>();
            foreach (Provider authorizedProvider in authorizedProviders)
            {
                // The original row is looked up by PersonUid, used as the FindObject key.
                var listItemFromList = (ViewProvider)list.FindObject(authorizedProvider.PersonUid);
                returnProviders.Add(listItemFromList);
            }

            return returnProviders;
        }
    }
}
