/*
 * Entity holding the key of a Ros row and its DenyFlag, both stored through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CppRos : EntityObject
    {
        public Guid CppRosUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool DenyFlag { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}
