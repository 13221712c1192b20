/*
 * Maps a marital-status row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListMaritalStatus : EntityObject
    {
        /// <summary>
        /// ANSICode, ExternalID and Name are independent strings; none is validated or kept unique
        /// here.
        /// </summary>
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid MaritalStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListMaritalStatusFactory : ObjectFactory<ListMaritalStatus>
    {
        public ListMaritalStatusFactory(ObjectContext context) : base(context) { }
    }
}
