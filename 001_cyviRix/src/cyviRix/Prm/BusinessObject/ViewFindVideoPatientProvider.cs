/*
 * Holds one patient–provider pair for a video lookup, as two Guids.
 * ViewFindVideoPatientProviderFactory creates these rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindVideoPatientProvider : EntityObject
    {
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Neither Uid is nullable, so a pair with one side missing cannot be held here.
        /// </summary>
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewFindVideoPatientProviderFactory : ObjectFactory<ViewFindVideoPatientProvider>
    {
        public ViewFindVideoPatientProviderFactory(ObjectContext context) : base(context) { }
    }
}
