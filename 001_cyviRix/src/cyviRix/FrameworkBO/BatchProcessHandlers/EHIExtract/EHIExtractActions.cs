/*
 * Holds a private helper that loads a batch process detail by its identifier through a factory on
 * the given object context.
 */
using cyviRix.Framework.Interfaces;
using System;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.BatchProcessing.EHIExtract;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.EHIExtract
{
    public class EHIExtractActions
    {
        //#helper section
        private BatchProcessDetail FindBatchProcessDetail(ObjectContext objectContext, Guid batchProcessDetailUid)
        {
            // An empty Guid returns null without querying the factory.
            if (batchProcessDetailUid == Guid.Empty)
            {
                return null;
            }

            BatchProcessDetailFactory factory = new BatchProcessDetailFactory(objectContext);
            return factory.FindObject(batchProcessDetailUid);
        }
    }
}
