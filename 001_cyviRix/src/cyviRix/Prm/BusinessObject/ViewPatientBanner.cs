using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPatientBanner : EntityObject
    {
        public string Birthdate { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Deathdate { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
