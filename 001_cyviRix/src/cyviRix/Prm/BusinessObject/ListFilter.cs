/*
 * Saved list filter, with its factory. It stores the Columns, Criteria and Sort as text, along
 * with a row limit, an integer Type, a Name, an ExternalID and the Guid of the user it belongs to.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFilter : EntityObject
    {
        /// <summary>
        /// Columns, Criteria and Sort are opaque strings. This class neither parses nor validates
        /// them, so their format is whatever the code that consumes them expects.
        /// </summary>
        public string Columns { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Criteria { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid FilterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// MaxRows is a plain int with no range check here. Zero or negative values are stored as
        /// given.
        /// </summary>
        public int MaxRows { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Sort { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Type { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListFilterFactory : ObjectFactory<ListFilter>
    {
        public ListFilterFactory(ObjectContext context) : base(context) { }
    }
}
