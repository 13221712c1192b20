namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndVisitCoSignDto
    {
        public string CoSignId { get; set; }
        public bool HasCosign { get; set; }
        public bool IsMessage { get; set; }
        public string Name { get; set; }
        public string RelProviderSupervisorId { get; set; }
    }
}
