/*
 * Contract for the report service. It lists reports, looks up a report definition by RDL id or by
 * name, and reads a report's controls and the service configuration. It builds the parameter set
 * or an Excel export for a user, token type and filter list, and fetches a lab report. Every data
 * call runs inside an ObjectContext that the caller passes in. Only the list and control lookups
 * are async; the rest return directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Xml;
using System.Windows.Forms;
using AppService.Frameworks.Core.Mappers;
using AppService.Core.Models.Configuration;
using AppService.Core.Models.FND.FndVisitProcedure;
using AppService.Core.Models.FindControl;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Security;
using AppService.Core.Models.SSRS;
using AppService.Frameworks.Validation;
using cyviRix;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Reporting;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using Activation = Framework.Activation;
using FrameworkBO.Server.Interfaces.FindControl;
using FrameworkBO.MobileLogging;
using Newtonsoft.Json.Linq;
using Control = AppService.Core.Models.FND.FndVisitProcedure.Control;
using FrameworkBO.Server.Reports;

namespace FrameworkBO.Server.Interfaces.Reports
{
    public interface IReportService
    {
        Task<IList<ListReportDto>> GetListReportLists(ObjectContext objectContext);
        ReportDefinitionDto GetReportDefinitionByRdlId(ObjectContext objectContext, Guid reportRdlId);
        ReportDefinitionDto GetReportDefinitionByReportName(ObjectContext objectContext, string reportName);
        Task<ReportControlsDto> GetControlsByReport(ObjectContext objectContext, Guid reportId);
        ReportServiceConfigurationDto GetReportServiceConfiguration(ObjectContext objectContext);
        /// <summary>
        /// The report id arrives here as a string, while GetReportExcel takes a Guid, so a caller
        /// holding one form must convert it for the other call.
        /// </summary>
        ReportParametersDto GetReportServiceParameters(ObjectContext objectContext, Guid userId, TokenType tokenType, string reportGuid, ReportFiltersListDto filtersListDto);
        ReportExcelDto GetReportExcel(ObjectContext objectContext, Guid userId, TokenType tokenType, Guid reportGuid, ReportFiltersListDto filtersListDto);
        /// <summary>
        /// Returns nothing, so the NameValueCollection passed in is the only channel the signature
        /// offers for a result; includedPracticeName is a plain flag for the implementation.
        /// </summary>
        void GetPracticeName(ObjectContext objectContext, NameValueCollection parameters, bool includedPracticeName);
        /// <summary>
        /// All three level flags default to false, so a call with only a message passes false for
        /// each of them.
        /// </summary>
        void Logger(string logMessage, bool bInfo = false, bool bDebug = false, bool bError = false);
        /// <summary>
        /// Unlike the other report calls, this one wraps its answer in a CommandResult, so failures
        /// can come back as a result rather than only as an exception.
        /// </summary>
        CommandResult<LabReportResponseDto> GetLabReport(ObjectContext objectContext, LabReportRequestDto labReportRequest);
    }
}
