/*
 * Records a UI control by its Guid key and two AQN strings, one for the control and one for its
 * content source fields, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListUIControl : EntityObject
    {
        public Guid UIControlUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ContentSourceFieldsAQN { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListUIControlFactory : ObjectFactory<ListUIControl>
    {
        public ListUIControlFactory(ObjectContext context) : base(context) { }
    }
}
