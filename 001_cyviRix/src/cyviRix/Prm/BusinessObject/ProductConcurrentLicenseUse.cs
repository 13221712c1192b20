/*
 * Maps one row of concurrent license use, recording which user on which machine and application
 * instance holds a product code. Each property reads or writes its own column through GetValue and
 * SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProductConcurrentLicenseUse : EntityObject
    {
        public Guid ProductConcurrentLicenseUseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ApplicationInstanceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MachineName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
