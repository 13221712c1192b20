/*
 * A health concern search hit: name, risk flag, and source table name and id.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class SearchResultHealthConcernDto
    {
        public bool IsRisk { get; set; }
        public string Name { get; set; }
        public Guid TableId { get; set; }
        public string TableName { get; set; }
    }
}
