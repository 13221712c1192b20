/*
 * Lists the user's patient print reports as menu entries for desktop clients. Reports are fetched
 * asynchronously for the current user and object context. Each report with a non-blank name
 * becomes an entry carrying its ReportUid as the reportId parameter.
 */
using AppService.Core.Models.AppointmentQueue;
using FrameworkBO.Server.Interfaces.PatientMenu;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.FrameworkBO.PatientMenu;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace FrameworkBO.Server.PatientMenu.MenuItems
{
    public class PatientReportsMenuItem : PatientMenuItemBase
    {
        private IPatientPrintSettings _patientPrintSettings;

        public PatientReportsMenuItem(IPatientPrintSettings patientPrintSettings)
            : base("patientReports", PatientMenuItemDisplayOrder.PatientReportsTicketDisplayOrder)
        {
            _patientPrintSettings = patientPrintSettings;
        }

        public override async Task<List<ActionMenuDetailDto>> CreateMenuItemAsync(PatientMenuItemCreateContext createContext)
        {
            var details = new List<ActionMenuDetailDto>();
            if (!createContext.IncludeWinFormsItems)
            {
                return details;
            }
            var context = createContext.ObjectContext;
            var userId = createContext.CurrentUserId;
            var reports = await _patientPrintSettings.GetPatientPrintAsync(context, userId);
            // A null result from the print settings yields an empty list rather than an error.
            if (reports == null)
            {
                return details;
            }
            // Declaring ListReport in the foreach casts each element. Reports with an empty or
            // whitespace name are skipped, so there can be fewer entries than reports.
            foreach (ListReport report in reports)
            {
                var reportName = report.Name;
                if (!string.IsNullOrWhiteSpace(reportName))
                {
                    var detail = new ActionMenuDetailDto()
                    {
                        MenuText = reportName,
                        Name = Name
                    };
                    detail.Filters[ActionMenuFilterType.HasASelectedPatientFilter] = ActionMenuFilterShowHideTypes.Show;
                    detail.Parameters.Add("reportId", report.ReportUid.ToString());
                    details.Add(detail);
                }
            }
            return details;
        }
    }
}
