/*
 * Gives every InteliChart data message a serialized VendorId wrapper and a last-transmitted time
 * kept out of the JSON.
 */
using System;

using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Util.InteliChart
{
    public abstract class VendorID : InteliChartApiBase
    {
        [JsonIgnore]
        public DateTime? LastTransmittedDate;

        public VendorIdDefinition VendorId = new VendorIdDefinition();

        public class VendorIdDefinition
        {
            public string EncryptedValue;
        }
    }
}
