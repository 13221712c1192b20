/*
 * An entity that carries only its Guid key, read and written through the EntityObject base.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageTransmission : EntityObject
    {
        public Guid MessageTransmissionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
