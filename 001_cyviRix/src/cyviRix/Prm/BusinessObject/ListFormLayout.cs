/*
 * Saved form layout, with its factory. It holds a Name, a Data payload as text, a UserDefined int
 * and a link to the UI control it lays out, which is reachable as a raw Guid or as a ListUIControl
 * object.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFormLayout : EntityObject
    {
        public Guid ListFormLayoutUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Data { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved through the "UIControlUid" key, which matches the UIControlUid property below.
        /// Keep the string in step with that property name.
        /// </summary>
        public ListUIControl UIControl { get { return GetRelatedObject<ListUIControl>("UIControlUid"); } set { SetRelatedObject("UIControlUid", value); } }
        public Guid UIControlUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int UserDefined { get { return GetValue<int>(); } set { SetValue(value); } }
    }

    public class ListFormLayoutFactory : ObjectFactory<ListFormLayout>
    {
        public ListFormLayoutFactory(ObjectContext context) : base(context) { }
    }
}
