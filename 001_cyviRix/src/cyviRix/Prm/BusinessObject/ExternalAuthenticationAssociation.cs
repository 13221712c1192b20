/*
 * Entity naming an external authentication association by key and Name. UserDefined is a short
 * rather than a bool, so it can hold values other than 0 and 1.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ExternalAuthenticationAssociation : EntityObject
    {
        public Guid ExternalAuthenticationAssociationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }

    public class ExternalAuthenticationAssociationFactory : ObjectFactory<ExternalAuthenticationAssociation>
    {
        public ExternalAuthenticationAssociationFactory(ObjectContext context) : base(context) { }
    }
}
