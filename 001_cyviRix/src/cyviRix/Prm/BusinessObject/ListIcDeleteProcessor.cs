/*
 * Maps one delete-processor row to typed properties. Every getter and setter goes through the
 * EntityObject base's GetValue and SetValue, so the class holds no fields of its own.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListIcDeleteProcessor : EntityObject
    {
        public Guid ListIcDeleteProcessorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string DeletableRegistryEntityEnumString { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DeleteView { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string OriginalMessageName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Stored as a plain int. Nothing in this class checks its range or whether another row has
        /// the same value.
        /// </summary>
        public int ProcessingOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string TableName { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
