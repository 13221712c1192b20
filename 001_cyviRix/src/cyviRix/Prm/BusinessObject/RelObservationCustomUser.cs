/*
 * Gives a user their own label text for an observation item. ObservationItem loads the
 * ListObservationItem named by ObservationItemUid, and a factory bound to an ObjectContext builds
 * these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelObservationCustomUser : EntityObject
    {
        public string LabelText { get { return GetValue<string>(); } set { SetValue(value); } }
        public ListObservationItem ObservationItem { get { return GetRelatedObject<ListObservationItem>("ObservationItemUid"); } set { SetRelatedObject("ObservationItemUid", value); } }
        public Guid ObservationItemUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelObservationCustomUserFactory : ObjectFactory<RelObservationCustomUser>
    {
        public RelObservationCustomUserFactory(ObjectContext context) : base(context) { }
    }
}
