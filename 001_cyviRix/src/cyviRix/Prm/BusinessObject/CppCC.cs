/*
 * Entity holding the key of a CppCC row with its CC symptom name and system name, each read and
 * written through the base class's GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CppCC : EntityObject
    {
        public Guid CppCCUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string CCSymptomName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string CCSystemName { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
