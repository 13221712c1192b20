/*
 * Holds the three columns a patient header needs: birthdate, external ID and the person's Uid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindPatientHeaderDetails : EntityObject
    {
        public NeoDate Birthdate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
