/*
 * Maps one row of a code mapping table, in which each row pairs a CCDCode and its CCDPrintName
 * with a PRMCode under its own Guid key. The matching factory is built on an ObjectContext, and
 * all four properties read and write through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MU2_InterfaceDataMapping : EntityObject
    {
        public Guid MU2_InterfaceDataMappingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CCDCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CCDPrintName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PRMCode { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class MU2_InterfaceDataMappingFactory : ObjectFactory<MU2_InterfaceDataMapping>
    {
        public MU2_InterfaceDataMappingFactory(ObjectContext context) : base(context) { }
    }
}
