/*
 * Reads provider data through Neo fetch specifications and returns it wrapped in CommandResult.
 * One method picks a provider's newest qualifying signature and maps it to a DTO. The other
 * reports whether a user is both licensed and allowed by their user setting.
 */
using AppService.Core.Models.Providers;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Providers;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Linq;

namespace cyviRix.FrameworkBO.Providers
{
    public class ProviderService : IProviderService
    {
        public CommandResult<ProviderSignatureDto> GetCurrentProviderSigningSignature(ObjectContext objectContext, Guid userId)
        {
            // The provider id is combined with a group whose conditions use the Or conjunctor:
            // modified today or later, or marked permanent.
            var dynamicQualifier = new DynamicQualifier();
            dynamicQualifier.AppendCondition("ProviderUid", userId);
            dynamicQualifier.BeginGroupCondition(DynamicQualifier.ConjunctorType.Or);
            dynamicQualifier.AppendCondition("LastModifiedDate", DynamicQualifier.ComparisonType.GreaterThanOrEqual, NeoDate.Today);
            dynamicQualifier.AppendCondition("IsPermanentSignature", true);
            dynamicQualifier.EndGroupCondition();

            var fetchSpec = new FetchSpecification<ProviderSignature>(objectContext);
            fetchSpec.Qualifier = dynamicQualifier.Qualifer;
            // Sorting newest first with a limit of 1 returns only the latest qualifying signature.
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastModifiedDate", SortDirection.Descending) };
            fetchSpec.FetchLimit = 1;

            var signature = fetchSpec.GetObjects(false);
            if (signature.Any())
            {
                // Mapping uses the Map extension, so the DTO shape follows the configured
                // AutoMapper profile.
                return CommandResult.Success(signature[0].Map<ProviderSignatureDto>());
            }
            else
            {
                return CommandResult.Failure<ProviderSignatureDto>("No signature found");
            }
        }

        public CommandResult<bool> GetProviderCCMCPOLicensing(ObjectContext oc, Guid userId)
        {
            var dynamicQualifier = new DynamicQualifier();
            // The user row is looked up by PersonUid with the caller's userId, and at most one row
            // is fetched.
            dynamicQualifier.AppendCondition("PersonUid", userId);
            var fetchSpec = new FetchSpecification<UserPRM>(oc);
            fetchSpec.Qualifier = dynamicQualifier.Qualifer;
            fetchSpec.FetchLimit = 1;

            var users = fetchSpec.GetObjects(false);

            if (users.Any())
            {
                ListUserSettingFactory userSettingFactory = new ListUserSettingFactory(oc);
                // The user's settings row is loaded through the found user's UserSettingUid.
                ListUserSetting userSetting = userSettingFactory.FindObject(users[0].UserSettingUid);

                // Both the user's licence flag and the setting's AllowCPO must be true; either one
                // false gives a successful false.
                if (users[0].LicensedCPOCCMProfessional && userSetting.AllowCPO)
                {
                    return CommandResult.Success(true);
                }
                else
                {
                    return CommandResult.Success(false);
                }
            }

            // A Failure is returned only when no user matches, unlike the false result above.
            return CommandResult.Failure<bool>("No user found");
        }
    }
}
