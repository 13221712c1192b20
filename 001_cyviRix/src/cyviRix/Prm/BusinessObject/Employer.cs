/*
 * Entity for an employer tied to a Corporation, with an inactive flag and notes. The Corporation
 * object is resolved and assigned through the CorporationUid column also exposed as a Guid; the
 * factory binds it to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Employer : EntityObject
    {
        public Corporation Corporation { get { return GetRelatedObject<Corporation>("CorporationUid"); } set { SetRelatedObject("CorporationUid", value); } }
        public Guid CorporationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class EmployerFactory : ObjectFactory<Employer>
    {
        public EmployerFactory(ObjectContext context) : base(context) { }
    }
}
