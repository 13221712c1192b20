using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.FacilityPortal;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.FacilityPortal
{
    /// <summary>
    /// Lays the counted facility-portal messages out as one result per sub type with a count for every urgency
    /// (zero where none was counted).
    /// </summary>
    public static class FpMessagesCountsResultMapper
    {
        /// <summary>No sub types or urgencies to count by: no results.</summary>
        public static IEnumerable<FpMessagesCountsResultDto> Map()
        {
            return new List<FpMessagesCountsResultDto>();
        }

        public static IEnumerable<FpMessagesCountsResultDto> Map(IEnumerable<MessageSubTypeUrgencyCount> counts, IEnumerable<ListMessageSubType> subTypes, IEnumerable<ListMessageUrgency> urgencies)
        {
            var countList = counts.ToList();
            var results = new List<FpMessagesCountsResultDto>();
            foreach (ListMessageSubType subType in subTypes)
            {
                var result = new FpMessagesCountsResultDto { MessageSubTypeId = subType.MessageSubTypeUid, MessageSubTypeName = subType.Name };
                foreach (ListMessageUrgency urgency in urgencies)
                {
                    int count = countList.Where(c => c.MessageSubTypeUid == subType.MessageSubTypeUid && c.MessageUrgencyUid == urgency.MessageUrgencyUid).Sum(c => c.MessageCount);
                    result.UrgencyCounts.Add(new FpMessagesCountsResultDto.FpUrgencyCountDto { UrgencyId = urgency.MessageUrgencyUid, UrgencyName = urgency.Name, HtmlColor = urgency.HTMLColor, Count = count });
                    result.Total += count;
                }
                results.Add(result);
            }
            return results;
        }
    }
}
