namespace AppService.Core.Models.FND.VisitChecklist
{
    public class VisitCheckListData
    {
    }
}
