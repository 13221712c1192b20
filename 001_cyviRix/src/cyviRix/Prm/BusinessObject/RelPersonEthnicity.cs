/*
 * Gives a person an ethnicity from ListEthnicity, with a display order and a last-modified date.
 * Ethnicity and Person load the objects named by EthnicityUid and PersonUid, and a factory bound
 * to an ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelPersonEthnicity : EntityObject
    {
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid EthnicityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public ListEthnicity Ethnicity { get { return GetRelatedObject<ListEthnicity>("EthnicityUid"); } set { SetRelatedObject("EthnicityUid", value); } }
        /// <summary>
        /// No PersonUid Guid property is declared here, so this related object is how this type
        /// reaches the person.
        /// </summary>
        public Person Person { get { return GetRelatedObject<Person>("PersonUid"); } set { SetRelatedObject("PersonUid", value); } }
    }

    public class RelPersonEthnicityFactory : ObjectFactory<RelPersonEthnicity>
    {
        public RelPersonEthnicityFactory(ObjectContext context) : base(context) { }
    }
}
