using AppService.Core.Models.PromoteInterop;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HomeDashboard.PromoteInterop
{
    /// <summary>
    /// One promoting-interoperability summary row to the dashboard's DTO.
    /// </summary>
    public static class PromoteInteropMap
    {
        public static PromoteInteropDto Map(MeaingfulUseSummaryCoreAndMenuSet summary)
        {
            return new PromoteInteropDto();
        }
    }
}
