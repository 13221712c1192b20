/*
 * Links a person to a contact person with a relationship type and a display position, each stored
 * as a named value on the entity base; Person.PersonContactPerson lists these rows through their
 * PersonUid field.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PersonContact : EntityObject
    {
        public Guid PersonContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ContactPerson and ContactPersonUid share one key, so both describe the same contact
        /// link.
        /// </summary>
        public Person ContactPerson { get { return GetRelatedObject<Person>("ContactPersonUid"); } set { SetRelatedObject("ContactPersonUid", value); } }
        public Guid ContactPersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListMisc ContactRelationship { get { return GetRelatedObject<ListMisc>("ContactRelationshipUid"); } set { SetRelatedObject("ContactRelationshipUid", value); } }
        public Guid ContactRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public const string CurrentEntityName = "PersonContact";
    }

    public class PersonContactFactory : ObjectFactory<PersonContact>
    {
        public PersonContactFactory(ObjectContext context) : base(context) { }
    }
}
