using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>Brings the providers' Direct sender addresses in line with the provider directory, in the database.</summary>
    public static class ReconcileProviderDirectory
    {
        public static void ReconcileRelSenderDirectAddress(ObjectContext objectContext)
        {
            objectContext.DbDataStore.FetchDataSet("ReconcileRelSenderDirectAddress").Dispose();
        }
    }
}
