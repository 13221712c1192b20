/*
 * Entity that maps a CCD code and its print name to a PRM code, all plain strings in the
 * EntityObject value store; InterfaceDataMappingFactory creates and finds these mappings in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class InterfaceDataMapping : EntityObject
    {
        public string CCDCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CCDPrintName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PRMCode { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class InterfaceDataMappingFactory : ObjectFactory<InterfaceDataMapping>
    {
        public InterfaceDataMappingFactory(ObjectContext context) : base(context) { }
    }
}
