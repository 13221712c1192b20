/*
 * Holds a charge capture key and its IsOpen state, which can be read as bool or, through
 * IsOpenNull on the same column, as bool? so that null can be stored.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ChargeCapture : EntityObject
    {
        public Guid ChargeCaptureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsOpen { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool? IsOpenNull { get { return GetValue<bool?>("IsOpen"); } set { SetValue(value, "IsOpen"); } }
    }
}
