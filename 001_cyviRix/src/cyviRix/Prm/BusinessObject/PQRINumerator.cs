/*
 * Holds one PQRINumerator entity: it links a PQRI measure key to a procedure, with an operative
 * key and an AutoSelect flag.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PQRINumerator : EntityObject
    {
        public Guid PQRINumeratorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AutoSelect { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid OperativeMiscUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid PQRIMeasureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Procedure is resolved and set through ProcedureUid, so the object and its key always
        /// describe the same link.
        /// </summary>
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
