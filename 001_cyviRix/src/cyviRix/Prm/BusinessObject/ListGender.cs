/*
 * Gender list entry with its factory. It carries a Guid key, a Name, an ExternalID and two code
 * columns, ANSICode and SurescriptsANSICode.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListGender : EntityObject
    {
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GenderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A second code column kept apart from ANSICode, so the two values can differ for the same
        /// entry.
        /// </summary>
        public string SurescriptsANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListGenderFactory : ObjectFactory<ListGender>
    {
        public ListGenderFactory(ObjectContext context) : base(context) { }
    }
}
