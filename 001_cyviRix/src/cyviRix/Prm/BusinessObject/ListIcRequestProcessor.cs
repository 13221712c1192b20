/*
 * Maps one request-processor row to typed properties held by the EntityObject base; unlike the
 * other processor entities, it has no ProcessingOrder.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListIcRequestProcessor : EntityObject
    {
        public Guid ListIcRequestProcessorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string MessageCategory { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MessageName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept as raw text; no format is enforced when it is set.
        /// </summary>
        public string SendablePayload { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WebApiDirectory { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}
