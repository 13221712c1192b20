/*
 * Holds what chart actions share: applied and changed flags, plus the action's id and type id.
 */
using System;

namespace AppService.Core.Models.ValvivexAI
{
    public class SmartChartActionBaseDto
    {
        public bool Applied { get; set; }
        public bool Changed { get; set; }
        public Guid SmartChartActionId { get; set; }
        public Guid SmartChartActionTypeId { get; set; }
    }
}
