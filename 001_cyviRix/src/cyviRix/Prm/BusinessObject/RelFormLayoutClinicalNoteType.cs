/*
 * Links a clinical note type row to a ListFormLayout, exposed both as FormLayoutUid and as a
 * navigation over that column, plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFormLayoutClinicalNoteType : EntityObject
    {
        public ListFormLayout FormLayout { get { return GetRelatedObject<ListFormLayout>("FormLayoutUid"); } set { SetRelatedObject("FormLayoutUid", value); } }
        public Guid FormLayoutUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelFormLayoutClinicalNoteTypeFactory : ObjectFactory<RelFormLayoutClinicalNoteType>
    {
        public RelFormLayoutClinicalNoteTypeFactory(ObjectContext context) : base(context) { }
    }
}
