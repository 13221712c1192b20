/*
 * Holds a patient portal message subtype's Uid and name. The factory creates these rows in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPatientPortalMessageSubTypes : EntityObject
    {
        public Guid MessageSubTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewPatientPortalMessageSubTypesFactory : ObjectFactory<ViewPatientPortalMessageSubTypes>
    {
        public ViewPatientPortalMessageSubTypesFactory(ObjectContext context) : base(context) { }
    }
}
