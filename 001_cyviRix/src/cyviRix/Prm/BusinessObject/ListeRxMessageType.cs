using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListeRxMessageType : EntityObject
    {
        public Guid eRxMessageTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Tag { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>
        /// The patient an incoming message names, found by the given procedure from the name, gender, birth date,
        /// SSN and the prescriber's order number; Guid.Empty when none matches.
        /// </summary>
        public static Guid MapPatient(ObjectContext objectContext, string lastName, string firstName, string gender, string dob, string ssn, string prescriberOrderNumber, string loadSP)
        {
            using (var dataSet = objectContext.DbDataStore.FetchDataSet(loadSP, "@LastName", lastName, "@FirstName", firstName, "@Gender", gender,
                "@DOB", dob, "@SSN", ssn, "@PrescriberOrderNumber", prescriberOrderNumber))
            {
                if (dataSet.Tables.Count == 0 || dataSet.Tables[0].Rows.Count == 0 || dataSet.Tables[0].Rows[0].IsNull(0))
                {
                    return Guid.Empty;
                }
                return (Guid)dataSet.Tables[0].Rows[0][0];
            }
        }
    }

    public class ListeRxMessageTypeFactory : ObjectFactory<ListeRxMessageType>
    {
        public ListeRxMessageTypeFactory(ObjectContext context) : base(context) { }
    }
}
