/*
 * Looks up a KDB configuration id through a stored procedure, keyed either by a user with
 * rendering and billing providers or by a user with a visit. The scalar result is wrapped in a
 * KdbConfigurationSettingDto. The GetKdbConfigId overloads go through the provider-keyed lookup
 * and unwrap the id. Each call builds its own command and runs it on the caller's ObjectContext.
 */
using System;
using System.Data;
using AppService.Core.Models.Users.Settings;
using AppService.Frameworks.Core.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Database;

namespace cyviRix.FrameworkBO.Rx
{
    public class KdbConfigService : IKdbConfigService
    {
        /// <summary>
        /// Only KdbConfigurationId is set on the returned DTO; its value is whatever scalar the
        /// provider-keyed procedure returns.
        /// </summary>
        public KdbConfigurationSettingDto GetKdbConfiguration(ObjectContext context, Guid? userId, Guid? renderingProviderId, Guid? billingProviderId)
        {
            DataStoreCommand dataStoreCmd = new DataStoreCommand();
            dataStoreCmd.CommandText = "LoadGetKdbConfigurationUidByProviders";
            dataStoreCmd.CommandType = CommandType.StoredProcedure;
            dataStoreCmd.CommandTimeout = 300;
            dataStoreCmd.AddParameter("@userUid", userId.AsNonNullable());
            dataStoreCmd.AddParameter("@renderingProviderUid", renderingProviderId.AsNonNullable());
            dataStoreCmd.AddParameter("@billingProviderUid", billingProviderId.AsNonNullable());
            // The `as Guid?` cast gives null instead of throwing when the scalar is empty, DBNull
            // or not a Guid.
            Guid? kdbConfigId = context.ExecuteScalar(dataStoreCmd) as Guid?;
            var result = new KdbConfigurationSettingDto
            {
                KdbConfigurationId = kdbConfigId,
            };
            return result;
        }

        public Guid? GetKdbConfigId(ObjectContext context, Guid? userId, Guid? renderingProviderId, Guid? billingProviderId)
        {
            // Reusing the DTO overload keeps the procedure name, parameters and timeout in one
            // place.
            var kdbSetting = GetKdbConfiguration(context, userId, renderingProviderId, billingProviderId);
            return kdbSetting.KdbConfigurationId;
        }

        /// <summary>
        /// The configuration of the user's own providers, with no rendering or billing provider given.
        /// </summary>
        public Guid? GetKdbConfigId(ObjectContext context, Guid? userId)
        {
            // Both provider arguments are passed as null.
            return GetKdbConfigId(context, userId, null, null);
        }

        public KdbConfigurationSettingDto GetKdbConfiguration(ObjectContext context, Guid? userId, Guid? visitId)
        {
            var visit = visitId == null || visitId == Guid.Empty ? null : new VisitFactory(context).FindObject(visitId.Value);
            DataStoreCommand dataStoreCmd = new DataStoreCommand();
            dataStoreCmd.CommandText = "LoadGetKdbConfigurationUidByVisit";
            dataStoreCmd.CommandType = CommandType.StoredProcedure;
            dataStoreCmd.CommandTimeout = 300;
            dataStoreCmd.AddParameter("@userUid", userId.AsNonNullable());
            // The visit id is passed to the procedure as given, including when it is null or
            // Guid.Empty.
            dataStoreCmd.AddParameter("@visitUid", visitId.AsNonNullable());
            var kdbConfigId = context.ExecuteScalar(dataStoreCmd) as Guid?;
            var result = new KdbConfigurationSettingDto
            {
                KdbConfigurationId = kdbConfigId,
            };
            return result;
        }
    }
}
