/*
 * Holds one person search row with a full name and a Uid. It also offers a cached reflection
 * handle for the PersonUid property. The factory creates rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindPerson : EntityObject
    {
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The PropertyInfo is looked up by name once, when the type is first used. If PersonUid is
        /// renamed and this string is not, GetProperty returns null here.
        /// </summary>
        public static class Properties { public static readonly System.Reflection.PropertyInfo PersonUid = typeof(ViewFindPerson).GetProperty("PersonUid"); }
    }

    public class ViewFindPersonFactory : ObjectFactory<ViewFindPerson>
    {
        public ViewFindPersonFactory(ObjectContext context) : base(context) { }
    }
}
