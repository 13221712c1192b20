/*
 * Requests a chart update action on an entity given by an encrypted id, with the entity type and
 * action as plain ints and a vendor practice id.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveChartUpdateActionDto : VendorIdBase
    {
        /// <summary>
        /// Starts as a new instance, so a new request never has a null EntityId.
        /// </summary>
        public EntityIdDefinition EntityId { get; set; } = new EntityIdDefinition();
        public int ChartUpdateEntityType { get; set; }
        public int ChartUpdateAction { get; set; }
        public string VendorPracticeId { get; set; }
    }
    public class EntityIdDefinition
    {
        public string EncryptedValue { get; set; }
    }
}
