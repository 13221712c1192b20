using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class eRxOutbound : eRxOutboundBase
    {
        /// <summary>Records that sending failed; SendResponse holds the reason.</summary>
        public void CreateSendErrorMessage()
        {
            Successful = false;
            Processed = true;
            LastModifiedDate = DateTime.Now;
        }

        /// <summary>Records that faxing failed (the prescription stays queued); SendResponse holds the reason.</summary>
        public void CreateSendFaxErrorMessage()
        {
            Successful = false;
            Processed = false;
            LastModifiedDate = DateTime.Now;
        }
    }

    public class eRxOutboundFactory : ObjectFactory<eRxOutbound>
    {
        public eRxOutboundFactory(ObjectContext context) : base(context) { }
    }
}
