using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPersonContact : EntityObject
    {
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Phone1 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone2 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone3 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Phone4 { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Relationship { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
