/*
 * Holds the banner values for a person: a birthdate, a deathdate and the person's Uid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPatientBanner : EntityObject
    {
        public NeoDate Birthdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate Deathdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
