namespace AppService.Core.Models.FacilityPortal
{
    public class FpReceivedMessageParamsDto
    {
        public bool Completed { get; set; }
        public object SelectedMessageSubTypeIds { get; set; }
    }
}
