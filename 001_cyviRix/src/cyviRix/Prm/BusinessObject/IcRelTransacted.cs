/*
 * Links an IcTransacted row, by its IcTransactedUid, to another object named by type and key, plus
 * a factory bound to an object context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class IcRelTransacted : EntityObject
    {
        public string ForeignObjectName { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Only the Guids are kept, and no related object property resolves either side.
        /// </summary>
        public Guid ForeignObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid IcTransactedUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class IcRelTransactedFactory : ObjectFactory<IcRelTransacted>
    {
        public IcRelTransactedFactory(ObjectContext context) : base(context) { }
    }
}
