/*
 * Records one identifier by API name, table name and row Guid.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class TransactedIdentifier
    {
        public string ApiName { get; set; }
        public string TableName { get; set; }
        public Guid Uid { get; set; }
    }
}
