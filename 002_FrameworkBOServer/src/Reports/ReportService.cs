/*
 * Serves the report screens: it lists active reports grouped by folder, returns report
 * definitions, supplies the form-builder filter layout for a report, turns submitted filters into
 * report parameters, and produces Excel exports and lab report bytes. Report lists come from
 * ViewReportDefinition rows grouped into folders, then merged with a lazily built list of non-RDL
 * reports that is cached on the instance. GetControlsByReport reads a stored UI configuration as
 * JSON. If the report has none yet, it builds one from the report's user-defined controls, saves
 * it and links it to the report, so later calls read it back. Submitted filters pass through
 * GetNameValueCollection into a NameValueCollection. GetReportParameters trims that collection to
 * the parameters the RDL declares, after HandleReportInstance has added instance keys, and
 * GetReportExcel hands it to ExcelReport.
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
using FrameworkBO.Server.Interfaces.Reports;
using FrameworkBO.MobileLogging;
using Newtonsoft.Json.Linq;
using Control = AppService.Core.Models.FND.FndVisitProcedure.Control;

namespace FrameworkBO.Server.Reports
{
    /// <summary>
    /// Each method works through the ObjectContext its caller passes in; only
    /// BuildNonRDLReportsList opens a context of its own. Several methods cast that context
    /// directly to IObjectContextAsync, so the context passed in must implement both types.
    /// </summary>
    public class ReportService : IReportService
    {
        /// <summary>
        /// Turns a ListReportRdl row into the ReportDefinitionDto returned by both definition
        /// lookups.
        /// </summary>
        private readonly IAutoTypeMapper<ListReportRdl, ReportDefinitionDto> _reportDefinitionMapper;
        private readonly IUIConfigurationService _configurationService;
        private readonly IUIConfigurationHistoryService _uiConfigurationHistoryService;
        /// <summary>
        /// Resolves, per find control id and token type, the service that turns selected keys into
        /// display text for FindControl filters.
        /// </summary>
        private readonly IFindControlServiceFactory _findControlServiceFactory;
        /// <summary>
        /// Cache of reports that have no ViewReportDefinition row. It is null until the first
        /// AppendNonRDLReports call and is then kept for the life of this instance, so later list
        /// requests reuse it without querying again.
        /// </summary>
        private List<ListReportDto> NonRDLReports;
        /// <summary>
        /// Taken from MobileLogger.Current when the instance is built; both
        /// GetReportServiceParameters and Logger write to it.
        /// </summary>
        private readonly IMobileLog _logger = MobileLogger.Current;
        /// <summary>
        /// Prepended to every message passed through Logger; GetReportServiceParameters writes to
        /// _logger directly and so its message carries no prefix.
        /// </summary>
        private string LogEntryPrefix = "BoldReports: ";
        /// <summary>
        /// Supplies the separate context that BuildNonRDLReportsList opens and the DBContext that
        /// the lab report export runs against.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;

        /// <summary>
        /// Built once and reused for every ListUserDefinedControl whose ControlProperties XML is
        /// read in BuildConfigurationDataObjects.
        /// </summary>
        readonly System.Xml.Serialization.XmlSerializer _UDCSerializer =
            new System.Xml.Serialization.XmlSerializer(typeof(UserDefinedProcedureNoteDto));

        public ReportService(
            IAutoTypeMapper<ListReportRdl, ReportDefinitionDto> reportDefinitionMapper,
            IUIConfigurationService configurationService, IUIConfigurationHistoryService uiConfigurationHistoryService,
            IFindControlServiceFactory findControlServiceFactory, IAppServerDbContext dbContextProvider)
        {
            _reportDefinitionMapper = reportDefinitionMapper;
            _configurationService = configurationService;
            _uiConfigurationHistoryService = uiConfigurationHistoryService;
            _findControlServiceFactory = findControlServiceFactory;
            _dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// GetReportsList returns folders in the order their first report name appears. This
        /// OrderBy regroups the folders by ReportFolder name, while items inside each folder keep
        /// the order GetReportsList left them in.
        /// </summary>
        public async Task<IList<ListReportDto>> GetListReportLists(ObjectContext objectContext)
        {
            var asyncObjectContext = (IObjectContextAsync)objectContext;
            return (await GetReportsList(asyncObjectContext)).OrderBy(x => x.ReportFolder).ToList();
        }

        /// <summary>
        /// Fetches the RDL row with this ReportRdlUid. The SortOrder ordering only matters if
        /// several rows share the id; in that case the one with the lowest SortOrder is mapped.
        /// </summary>
        public ReportDefinitionDto GetReportDefinitionByRdlId(ObjectContext objectContext, Guid reportRdlId)
        {
            var qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition("ReportRdlUid", reportRdlId);
            var fetchSpec = new FetchSpecification<ListReportRdl>
            {
                Qualifier = qualifier.Qualifier,
                SortOrderings = new[] { new PropertyComparer("SortOrder", SortDirection.Ascending) }
            };

            var reportRdl = new ListReportRdlFactory(objectContext).FindFirst(fetchSpec);
            return _reportDefinitionMapper.Map(reportRdl);
        }
        
        /// <summary>
        /// Never returns null: an unknown report name, or a report with no non-Excel RDL, yields an
        /// empty ReportDefinitionDto. The ListReport lookup blocks on the async call through
        /// .Result, so this method runs synchronously on the caller's thread.
        /// </summary>
        public ReportDefinitionDto GetReportDefinitionByReportName(ObjectContext objectContext, string reportName)
        {
            var asyncObjectContext = (IObjectContextAsync)objectContext;
            var qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition("Name", reportName);
            var fetchSpec = new FetchSpecification<ListReport> { Qualifier = qualifier.Qualifier };
            var listReport = asyncObjectContext.GetObjectAsync<ListReport>(fetchSpec).Result;

            var reportDefinitionDto = new ReportDefinitionDto();

            if (listReport != null)
            {
                // Only non-Excel RDLs of the found report qualify, and among those the lowest
                // SortOrder is mapped.
                var qualifier1 = new FluentDynamicQualifier();
                qualifier1.AppendCondition("ReportUid", listReport.ReportUid);
                qualifier1.AppendCondition("ExcelReport", false);
                var fetchSpec1 = new FetchSpecification<ListReportRdl>
                {
                    Qualifier = qualifier1.Qualifier,
                    SortOrderings = new[]
                        { new PropertyComparer("SortOrder", SortDirection.Ascending) }
                };
                var listReportRdl = new ListReportRdlFactory(objectContext).FindFirst(fetchSpec1);
                if (listReportRdl != null)
                {
                    reportDefinitionDto = _reportDefinitionMapper.Map(listReportRdl);
                }
            }

            return reportDefinitionDto;
        }

        /// <summary>
        /// Thin async entry point over GetReportControls.
        /// </summary>
        public async Task<ReportControlsDto>
            GetControlsByReport(ObjectContext objectContext, Guid reportId) =>
            await GetReportControls(objectContext, reportId);

        /// <summary>
        /// Only rows that are active, sit in a folder and are not context reports are listed. They
        /// arrive sorted by Name, so AddReportTable appends items to each folder in name order.
        /// </summary>
        private async Task<IList<ListReportDto>> GetReportsList(IObjectContextAsync objectContext)
        {
            IList<ListReportDto> reportDto = new List<ListReportDto>();
            var qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition("Inactive", DynamicQualifier.ComparisonType.Equality, false);
            qualifier.AppendCondition("ReportFolderUid", DynamicQualifier.ComparisonType.Inequality, null);
            qualifier.AppendCondition("ContextReport", DynamicQualifier.ComparisonType.Inequality, true);
            var fetchSpec = new FetchSpecification<ViewReportDefinition>
            {
                Qualifier = qualifier.Qualifier,
                SortOrderings = new[]
                    { new PropertyComparer("Name", SortDirection.Ascending) }
            };

            var viewReportDefinitionList =
                await objectContext.GetObjectsAsync<ViewReportDefinition>(fetchSpec, false,
                    GetObjectsRules.ExcludeDeleted, -1);
            foreach (var reportDefitinitonItem in viewReportDefinitionList)
            {
                AddReportTable(reportDefitinitonItem, reportDto);
            }

            // Non-RDL reports are merged after all view rows, so they can join folders that the
            // view rows created.
            AppendNonRDLReports(reportDto);

            return reportDto;
        }
        
        /// <summary>
        /// A non-RDL report is merged only when a folder with exactly the same ReportFolder text
        /// already exists. The match here is case-sensitive, unlike AddReportTable, and a non-RDL
        /// report whose folder holds no view-backed report is left out of the list.
        /// </summary>
        private void AppendNonRDLReports(IList<ListReportDto> reportDtoList)
        {
            BuildNonRDLReportsList();
            // ToList copies the list but not its DTOs, so changes to found.ReportItems land in the
            // same folder objects the caller returns.
            var dtoList = reportDtoList.ToList();
            foreach (var nonRDLReport in NonRDLReports)
            {
                var found = dtoList.Find(x => x.ReportFolder == nonRDLReport.ReportFolder);
                if (found != null)
                {
                    foreach (var item in nonRDLReport.ReportItems)
                    {
                        // Contains relies on ListReportItemDto's own equality. The item added
                        // below is a fresh copy, so the cached NonRDLReports entries are never
                        // shared with callers.
                        if (!found.ReportItems.Contains(item))
                        {
                            var rep = new ListReportItemDto
                            {
                                ReportId = item.ReportId,
                                Title = item.Title,
                                UserDefined = item.UserDefined,
                            };
                            found.ReportItems.Add(rep);
                            // Re-sorting after each addition keeps the folder's items ordered by
                            // Title, with the merged report placed among the view-backed ones.
                            found.ReportItems = found.ReportItems.OrderBy(x => x.Title).ToList();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds the cache once per instance; when NonRDLReports is already set, the method only
        /// opens and disposes a context. Only the report with id SystemGuid.Report_CQM is added, as
        /// a one-item folder named after its ReportFolder. If that report is missing, the cache
        /// stays an empty list and is not rebuilt on later calls.
        /// </summary>
        private void BuildNonRDLReportsList()
        {
            using (var objContext = _dbContextProvider.GetDefaultObjectContext("ReportService.BuildNonRDLReportsList"))
            {
                if (NonRDLReports == null)
                {
                    ListReport listReport = null;
                    NonRDLReports = new List<ListReportDto>();
                    listReport = new ListReportFactory(objContext).FindObject(SystemGuid.Report_CQM);

                    if (listReport != null)
                    {
                        // Title and Id follow the same scheme as GetNewListReportDto, e.g. folder
                        // "Audit" gives Title "Audit" and Id "list_report_audit". This lets the
                        // entry line up with a folder built from view rows.
                        var rep = new ListReportDto
                        {
                            ReportFolder = listReport.ReportFolder.Name,
                            Title = listReport.ReportFolder.Name,
                            UserDefined = listReport.UserDefined != 0,
                            Id = $"list_report_{listReport.ReportFolder.Name.ToLower()}",
                            ReportItems = new List<ListReportItemDto>()
                        };
                        ListReportItemDto item = new ListReportItemDto();
                        item.ReportId = listReport.ReportUid;
                        item.UserDefined = listReport.UserDefined != 0;
                        item.Title = listReport.Name;
                        rep.ReportItems.Add(item);
                        rep.ReportItems = rep.ReportItems.OrderBy(x => x.Title).ToList();
                        NonRDLReports.Add(rep);
                    }
                }

            }
        }
        

        /// <summary>
        /// Puts one view row into the folder list. The first folder whose ReportFolder equals the
        /// row's folder name, compared case-insensitively under the current culture, gets a new
        /// item; otherwise a new folder holding this row as its only item is appended. E.g. rows in
        /// "Billing" and then "billing" end up in one folder named "Billing".
        /// </summary>
        private void AddReportTable(ViewReportDefinition reportDefitinitonItem,
            IList<ListReportDto> listReportDto)
        {
            if (listReportDto == null)
                listReportDto = new List<ListReportDto>();

            var index = false;

            foreach (var item in listReportDto)
            {
                if (string.Equals(item.ReportFolder, reportDefitinitonItem.ReportFolder.Name,
                    StringComparison.CurrentCultureIgnoreCase))
                {
                    // Folders built by GetNewListReportDto already have a list; this covers
                    // entries whose ReportItems is null.
                    if (item.ReportItems is null)
                        item.ReportItems = new List<ListReportItemDto>();

                    item.ReportItems.Add(GetNewReportItem(reportDefitinitonItem));
                    index = true;
                    break;
                }
            }

            if (!index)
                listReportDto.Add(GetNewListReportDto(reportDefitinitonItem));
        }

        /// <summary>
        /// Title keeps the folder's case while Id lower-cases it. A blank folder name gives Title
        /// "" and Id "list_report_".
        /// </summary>
        private ListReportDto GetNewListReportDto(ViewReportDefinition reportDefitinitonItem)
        {
            var result = new ListReportDto
            {
                ReportFolder = reportDefitinitonItem.ReportFolder.Name,
                Title = GetFolderName(reportDefitinitonItem, false),
                UserDefined = reportDefitinitonItem.IsUserDefined,
                Id = $"list_report_{GetFolderName(reportDefitinitonItem, true)}",
                ReportItems = new List<ListReportItemDto>()
            };
            result.ReportItems.Add(GetNewReportItem(reportDefitinitonItem));
            return result;
        }

        /// <summary>
        /// Returns an empty string for a null, empty or whitespace folder name. Otherwise it
        /// returns the name, lower-cased with the current culture's ToLower when returnLowerCase is
        /// set.
        /// </summary>
        string GetFolderName(ViewReportDefinition reportDefinitionItem, bool returnLowerCase)
        {
            var folderName = string.Empty;
            if (!string.IsNullOrWhiteSpace(reportDefinitionItem.ReportFolder.Name))
            {
                folderName = reportDefinitionItem.ReportFolder.Name;
                if (returnLowerCase) folderName = folderName.ToLower();
            }

            return folderName;
        }

        private ListReportItemDto GetNewReportItem(ViewReportDefinition reportDefitinitonItem) =>
            new ListReportItemDto
            {
                ReportId = reportDefitinitonItem.ReportUid,
                Title = reportDefitinitonItem.Name,
                UserDefined = reportDefitinitonItem.IsUserDefined
            };

        /// <summary>
        /// Reads the active ListReport with this id. If the report already points at a UI
        /// configuration, the stored JSON of its lowest-SortOrder history row is parsed and
        /// returned. Otherwise a form-builder layout is built from the report's user-defined
        /// controls, saved as published history, linked to the report and committed. The next call
        /// for the same report then takes the first branch.
        /// </summary>
        private async Task<ReportControlsDto> GetReportControls(
            ObjectContext objectContext, Guid reportId)
        {
            var asyncObjectContext = (IObjectContextAsync)objectContext;
            var controlsDto = new ReportControlsDto();
            
            var qualifier = new FluentDynamicQualifier();
            qualifier.AppendCondition("ReportUid", reportId);
            qualifier.AppendCondition("Inactive", false);
            var fetchSpec = new FetchSpecification<ListReport> { Qualifier = qualifier.Qualifier };
            var listReport =
                await asyncObjectContext.GetObjectAsync<ListReport>(fetchSpec);

            // IsExcel and the configuration id are copied before branching; the else branch
            // overwrites UIConfigurationId with the newly saved id.
            var uiConfigurationId = listReport.UIConfigurationUid;
            controlsDto.IsExcel = listReport.IsExcel;
            controlsDto.UIConfigurationId = uiConfigurationId;
            if (uiConfigurationId != Guid.Empty)
            {
                var qualifier1 = new FluentDynamicQualifier();
                qualifier1.AppendCondition("UIConfigurationUid", uiConfigurationId);
                var fetchSpec1 = new FetchSpecification<UIConfigurationHistory>
                {
                    Qualifier = qualifier1.Qualifier,
                    SortOrderings = new[]
                        { new PropertyComparer("SortOrder", SortDirection.Ascending) }
                };
                var configHistory = await asyncObjectContext.GetObjectAsync<UIConfigurationHistory>(fetchSpec1);
                // The stored Data must hold a JSON object, since JObject.Parse rejects arrays and
                // other token kinds.
                controlsDto.Data =
                    Newtonsoft.Json.Linq.JObject.Parse(configHistory.UIConfigurationHistoryData.Data);
            }
            else
            {
                var qualifier1 = new FluentDynamicQualifier();
                // Controls are matched by the report's control group and fetched in SortOrder,
                // which fixes the order of components in the built layout.
                qualifier1.AppendCondition("UserDefinedControlGroupUid", listReport.UserDefinedControlGroupUid);

                var fetchSpec1 = new FetchSpecification<ListUserDefinedControl>
                {
                    Qualifier = qualifier1.Qualifier,
                    SortOrderings = new[]
                        { new PropertyComparer("SortOrder", SortDirection.Ascending) }
                };
                var userDefinedControlsDB = await asyncObjectContext.GetObjectsAsync<ListUserDefinedControl>(fetchSpec1, false,
                    GetObjectsRules.ExcludeDeleted, -1);
                // Fill Control Configs
                var buildDataObjects = BuildConfigurationDataObjects(objectContext, userDefinedControlsDB);

                var dto = new UIConfigurationHistoryDto
                {
                    IsPublished = true,
                    Name = listReport.Name,
                    DataTypeId = SystemGuid.UIConfigurationDataTypeFormBuilder,
                    Data = Newtonsoft.Json.Linq.JObject.FromObject(buildDataObjects)
                };
                // The id of the saved configuration is read from result.Result and stored on the
                // report. SaveChanges then commits that link together with the context's other
                // pending changes.
                var result = _uiConfigurationHistoryService.SaveUIConfigHistory(objectContext, dto);

                listReport.UIConfigurationUid = result.Result.UIConfigurationId;

                objectContext.SaveChanges(true);

                controlsDto.UIConfigurationId = result.Result.UIConfigurationId;
                // The returned Data is a JSON copy of the same object that was saved, so this
                // first response matches what later calls read back.
                controlsDto.Data = Newtonsoft.Json.Linq.JObject.FromObject(dto.Data);
            }

            return controlsDto;
        }

        /// <summary>
        /// Builds one ControlConfigSettingDto per Control entry and chooses which properties to
        /// copy by dto.ControlType. A type outside the listed cases still adds an entry, with no
        /// properties. The resulting list replaces any ControlConfigSettings already on dto.
        /// </summary>
        private void
            SetControlCfgSettings(UserDefinedControlDto dto,
                IEnumerable<Control> ctrlProperties)
        {
            var controlConfigSettings = new List<ControlConfigSettingDto>();

            foreach (var control in ctrlProperties)
            {
                var controlConfigSetting = new ControlConfigSettingDto();

                switch (dto.ControlType)
                {
                    case "CHECKBOX":
                        controlConfigSetting.AddControlProperty("CheckedText", control.CheckedText);
                        controlConfigSetting.AddControlProperty("UnCheckedText", control.UnCheckedText);
                        controlConfigSetting.AddControlProperty("CheckedByDefault", control.CheckedByDefault);
                        break;
                    case "DATE":
                        controlConfigSetting.AddControlProperty("SpecifiedDate", control.SpecifiedDate);
                        controlConfigSetting.AddControlProperty("DateOption", control.DateOption);
                        break;
                    case "FIND":
                        controlConfigSetting.AddControlProperty("SelectType", control.SelectType);
                        controlConfigSetting.AddControlProperty("Conjunction", control.Conjunction);
                        controlConfigSetting.AddControlProperty("EntryNameInFindTable", control.EntryNameInFindTable);
                        controlConfigSetting.AddControlProperty("ColumnName", control.ColumnName);
                        controlConfigSetting.AddControlProperty("ControlContextKey", control.ControlContextKey);
                        controlConfigSetting.AddControlProperty("FindTableName", control.FindTableName);
                        break;
                    case "NUMERIC":
                        controlConfigSetting.AddControlProperty("MaxValue", control.MaxValue);
                        controlConfigSetting.AddControlProperty("MinValue", control.MinValue);
                        controlConfigSetting.AddControlProperty("DefaultValue", control.DefaultValue);
                        controlConfigSetting.AddControlProperty("DecimalPlaces", control.DecimalPlaces);
                        break;
                    case "RADIOBUTTON":
                        controlConfigSetting.AddControlProperty("ButtonLabel", control.ButtonLabel);
                        controlConfigSetting.AddControlProperty("ButtonValue", control.ButtonValue);
                        controlConfigSetting.AddControlProperty("Default", control.Default);
                        break;
                    case "TEXT":
                        controlConfigSetting.AddControlProperty("DefaultText", control.DefaultText);
                        controlConfigSetting.AddControlProperty("MaxLength", control.MaxLength);
                        controlConfigSetting.AddControlProperty("MultiLine", control.MultiLine);
                        break;
                    case "LINKTEXT":
                        controlConfigSetting.AddControlProperty("DefaultText", control.DefaultText);
                        controlConfigSetting.AddControlProperty("MaxLength", control.MaxLength);
                        controlConfigSetting.AddControlProperty("MultiLine", control.MultiLine);
                        controlConfigSetting.AddControlProperty("CodeTable", control.CodeTable);
                        break;
                }

                controlConfigSettings.Add(controlConfigSetting);
            }

            dto.ControlConfigSettings = controlConfigSettings;
        }

        /// <summary>
        /// Adds exactly one form-builder component for the control, whatever the number of Control
        /// entries. The same config JObject is reused across entries, so for most types each entry
        /// overwrites the keys set by earlier ones and the last entry's values win. RADIOBUTTON
        /// instead grows one button per entry. The type name selects both the case and the JSON
        /// keys the form builder receives.
        /// </summary>
        private void SetUIControlCfgSettings(ListUserDefinedControl control,
            List<FormBuilderComponentDto> dto,
            IEnumerable<Control> ctrlProperties, ObjectContext objectContext)
        {
            dynamic config = new JObject();
            var type = control.ControlType.Name;
            var frmBuilderDto = new FormBuilderComponentDto();
            foreach (var _ctrl in ctrlProperties)
            {
                var field = _ctrl;
                // An absent or unparseable Required value leaves required false rather than
                // throwing.
                Boolean.TryParse(field.Required, out var required);
                switch (type)
                {
                    case "CHECKBOX":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "Checkbox";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        // CheckedByDefault must read "true" or "false" in any letter case, since
                        // Boolean.Parse throws on null or other text.
                        config.isChecked = Boolean.Parse(field.CheckedByDefault);
                        // The generatedText pair is only written when both texts are present.
                        if (field.CheckedText != null && field.UnCheckedText != null)
                        {
                            dynamic radioText = new JObject();
                            radioText.checkedText = field.CheckedText;
                            radioText.uncheckedText = field.UnCheckedText;
                            config.generatedText = radioText;
                        }
                        frmBuilderDto.Config = config;
                        break;
                    case "DATE":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "Date";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        // Only the exact text UseCurrentDate turns the flag on; any other
                        // DateOption, including null, leaves it false.
                        config.useCurrentDate = field.DateOption == "UseCurrentDate";
                        frmBuilderDto.Config = config;
                        break;
                    case "End of Month Selector":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "EndOfMonthSelector";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        config.useCurrentDate = field.DateOption == "UseCurrentDate";
                        frmBuilderDto.Config = config;
                        break;
                    case "FIND":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "FindControl";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        config.findControlId = field.FindTableName;
                        // Any SelectType other than exactly "Multi", including null, gives single
                        // selection.
                        config.isSingleSelect = field.SelectType != "Multi";
                        config.conjunctionBetweenMultipleItems = field.Conjunction;
                        frmBuilderDto.Config = config;
                        break;
                    case "NUMERIC":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "Numeric";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        config.max = field.MaxValue;
                        config.min = field.MinValue;
                        config.value = field.DefaultValue;
                        config.decimalPlaces = field.DecimalPlaces;
                        frmBuilderDto.Config = config;
                        break;
                    case "RADIOBUTTON":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "RadioButton";
                        // config.label is unset for the first entry, so that entry creates the
                        // label, the flags and an empty buttons array. Every later entry of the
                        // same control only appends a button; e.g. three entries give three
                        // buttons under one RadioButton component.
                        if (config.label != null)
                        {
                            dynamic buttons = new JObject();
                            buttons.label = field.ButtonLabel;
                            buttons.value = field.ButtonValue;

                            config.buttons.Add(buttons);
                        }
                        else
                        {
                            config.label = control.Label;
                            config.isDisabled = false;
                            config.selectedValue = "";
                            config.isRequired = required;
                            config.buttons = new JArray();

                            dynamic button = new JObject();
                            button.label = field.ButtonLabel;
                            button.value = field.ButtonValue;

                            config.buttons.Add(button);
                        }


                        // Default must parse as a boolean. When several entries are marked as
                        // default, the last one's ButtonValue becomes selectedValue.
                        if (Boolean.Parse(field.Default))
                        {
                            config.selectedValue = field.ButtonValue;
                        }

                        frmBuilderDto.Config = config;
                        break;
                    case "TEXT":

                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "Textbox";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        config.maxLength = field.MaxLength;
                        // MultiLine must read true or false, since Boolean.Parse throws on
                        // anything else.
                        config.allowMultipleLines = Boolean.Parse(field.MultiLine);
                        config.text = field.DefaultText;
                        frmBuilderDto.Config = config;
                        break;
                    case "LINKTEXT":

                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "LinkText";

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        config.maxLength = field.MaxLength;
                        config.allowMultipleLines = Boolean.Parse(field.MultiLine);
                        config.text = field.DefaultText;
                        config.codeTable = field.CodeTable;
                        frmBuilderDto.Config = config;
                        break;
                    case "TIMESPAN":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "Timespan";
                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        // SelectedTimespan must be Guid text. selectedTimespan is only written
                        // when that timespan exists and has DataXml, so an unknown timespan leaves
                        // the control with no preselection.
                        Guid newGuid = new Guid(field.SelectedTimespan);
                        var timespan = new ListTimespanFactory(objectContext).FindObject(newGuid);
                        if (timespan != null && timespan.DataXml != null)
                        {
                            config.selectedTimespan = field.SelectedTimespan;
                        }
                        frmBuilderDto.Config = config;
                        break;
                    case "TextRange":
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = "TextRange";
                        // Config is replaced by a new object rather than the shared one. A
                        // TextRange component therefore carries no label or required flag, only
                        // the two operator/value pairs and the operator joining them.
                        frmBuilderDto.Config = new JObject(
                            new JProperty("range",
                                new JObject(
                                    new JProperty("one",
                                        new JObject(
                                            new JProperty("operator", field.RelationalOperatorUid1),
                                            new JProperty("value", field.Value1)
                                        )
                                    ),
                                    new JProperty("two",
                                        new JObject(
                                            new JProperty("operator", field.RelationalOperatorUid2),
                                            new JProperty("value", field.Value2)
                                        )
                                    ),
                                    new JProperty("conditionOperator", field.ConditionalOperatorUid1)
                                )
                            )
                        );
                        break;
                    // Unlisted types keep their raw type name as ComponentType and get only the
                    // label and the flags.
                    default:
                        frmBuilderDto.Id = control.Name;
                        frmBuilderDto.ComponentType = type;

                        config.label = control.Label;
                        config.isDisabled = false;
                        config.isRequired = required;
                        frmBuilderDto.Config = config;
                        break;
                }
            } 
            dto.Add(frmBuilderDto);
        }
        
        /// <summary>
        /// Handles controls with no ControlProperties: one component with the control's name and
        /// label and isRequired false. The type name passes through unchanged, except "File
        /// Browser", which becomes "FileBrowser".
        /// </summary>
        private void SetUIControlCfgSettings(ListUserDefinedControl control,
            List<FormBuilderComponentDto> dto)
        {
            dynamic config = new JObject();
            var type = control.ControlType.Name;
            var frmBuilderDto = new FormBuilderComponentDto();
            frmBuilderDto.Id = control.Name;
            frmBuilderDto.ComponentType = type == "File Browser" ? "FileBrowser" : type;
            config.label = control.Label;
            config.isDisabled = false;
            config.isRequired = false;
            frmBuilderDto.Config = config;

            dto.Add(frmBuilderDto);
        }

        /// <summary>
        /// Looks up the find table by its Id and fills its key, Id and selected items. When no
        /// table matches, an empty FindDetails is returned.
        /// </summary>
        private FindDetails GenerateFindDetails(
            ObjectContext objContext, string findTableId, string answer)
        {
            var findDetail = new FindDetails();

            var ft = GetFindTableObject(objContext, findTableId);
            if (ft != null)
            {
                findDetail.FindTablePk = ft.FindTableUid;
                findDetail.FindTableId = ft.Id;
                findDetail.FindSelectedItems = GetFindSelectedItems(objContext, ft, answer);
            }

            return findDetail;
        }

        /// <summary>
        /// Gets the property value from the control definition. Returns null if not found.
        /// </summary>
        /// <param name="ctrlXmlDefinition">The control definition.</param>
        /// <param name="propertyName">The name of the property</param>
        /// <returns></returns>
        private string GetUdtControlConfigPropertyValue(string ctrlXmlDefinition, string propertyName)
        {
            // ctrlXmlDefinition must be well-formed XML, since LoadXml throws otherwise. The value
            // is read from the child element named propertyName under the node the path selects; a
            // missing node or child gives null.
            string propertyVal = null;

            var xmlCtrlCfgDefinition = new XmlDocument();
            xmlCtrlCfgDefinition.LoadXml(ctrlXmlDefinition);

            var ctlNode =
                xmlCtrlCfgDefinition.DocumentElement?.SelectSingleNode($"/UserDefinedControls/Control['{propertyName}']");

            if (ctlNode != null)
                propertyVal = ctlNode[propertyName]?.InnerText;

            return propertyVal;
        }

        /// <summary>
        /// Matches on the table's Id column, not on FindTableUid, and takes the first match.
        /// </summary>
        private ListFindTable GetFindTableObject(ObjectContext objContext, string Id)
        {
            var ftList = new ListFindTableFactory(objContext);

            return ftList.FindFirst("Id = {0}", Id);
        }

        /// <summary>
        /// answer holds Guids separated by semicolons, e.g. "g1;g2" gives two keys; each part must
        /// parse as a Guid, so a blank part makes new Guid throw. A null or empty answer yields an
        /// empty list, and so does a null find table.
        /// </summary>
        private List<string> GetFindSelectedItems(ObjectContext objContext, ListFindTable ft, string answer)
        {
            List<string> findSelectedItemList = new List<string>();
            if (!string.IsNullOrEmpty(answer))
            {
                var selectedItemList = answer.Split(';');
                var selectedFindIdList = new List<Guid>();

                foreach (var selectedItem in selectedItemList)
                    selectedFindIdList.Add(new Guid(selectedItem));

                if (ft != null)
                {
                    findSelectedItemList = GenerateFindSelectedItems(objContext, ft, selectedFindIdList);
                }
            }

            return findSelectedItemList;
        }

        /// <summary>
        /// Resolves the table's business object factory by name and queries the rows whose primary
        /// key column is in selectedIds, excluding deleted ones. It returns the first primary key
        /// value of each row as Guid text, or null rather than an empty list when the factory
        /// cannot be created.
        /// </summary>
        private List<string> GenerateFindSelectedItems(ObjectContext objectContext, ListFindTable ft, IEnumerable<Guid> selectedIds)
        {
            var findSelectedItem = new List<string>();


            var businessObject = GetBusinessObject(objectContext, ft.BusinessObject);

            if (businessObject == null)
                return null;

            var pkColumnName = GetFindPKColumnName(ft);

            var queryConditions = new DynamicQualifier();

            var qualifier = new FetchSpecification(businessObject.EntityMap);

            queryConditions.AppendInCondition(pkColumnName, selectedIds.ToArray());

            qualifier.Qualifier = queryConditions.Qualifer;

            IEnumerable selData = objectContext.GetObjects(qualifier, false, GetObjectsRules.ExcludeDeleted, -1);

            foreach (IEntityObject item in selData)
            {
                // The first primary key value of each row must be a Guid for this cast to succeed.
                findSelectedItem.Add(((Guid)((object[])item.PrimaryKeyValues)[0]).ToString());
            }

            return findSelectedItem;
        }

        /// <summary>
        /// Creates "&lt;name&gt;Factory" through the type resolver with the context as its
        /// constructor argument; a result that is not an ObjectFactory comes back as null.
        /// </summary>
        private ObjectFactory GetBusinessObject(ObjectContext objContext, string businessObjectName)
        {
            return Activation.TypeResolver.CreateInstance(businessObjectName + "Factory", new object[] { objContext }) as
                ObjectFactory;
        }

        /// <summary>
        /// The key column is the FindColumn whose index attribute is "guid", and its name attribute
        /// is returned. Tables with empty Columns text use the descriptor embedded as Spread.xml,
        /// searched anywhere for an element named after the table Id. A null table, or no matching
        /// column, gives null.
        /// </summary>
        private string GetFindPKColumnName(ListFindTable ft)
        {
            string pkColName = null;

            if (ft != null)
            {
                var objDoc = new XmlDocument();

                if (string.IsNullOrEmpty((string)ft.GetProperty("Columns")))
                {
                    //Load all the columns dynamically from Spread.xml file
                    using (var tableWstream = ResourceLoader.GetEmbeddedResource(typeof(ListFindTable),
                        "cyviRix.Prm.BusinessObject.XML.Spread.xml"))
                    {
                        //Load from the XML descriptor of the table
                        objDoc.Load(tableWstream);
                        // The table Id is inserted into the XPath as an element name, so it must
                        // be a valid XML name.
                        var descriptorNodeFind =
                            objDoc.DocumentElement?.SelectSingleNode("//" + ft.Id);

                        //find the primary key from the table

                        pkColName = descriptorNodeFind?.SelectSingleNode("FindColumn[@index='guid']")?.Attributes?["name"]
                            .Value;
                    }
                }
                else
                {
                    // Columns holds sibling FindColumn elements without a single root, so it is
                    // wrapped in a root element to be loadable and searched from there.
                    objDoc.LoadXml("<root>" + ft.Columns + "</root>");
                    pkColName = objDoc.DocumentElement?.SelectSingleNode("FindColumn[@index='guid']")?.Attributes?[
                        "name"].Value;
                }
            }


            return pkColName;
        }

        /// <summary>
        /// Builds a single-column form-builder layout in which each active control adds at most one
        /// component, in the order the controls arrive. Controls without ControlProperties get a
        /// bare component. Controls with properties are deserialized and added only if they yield
        /// at least one Control entry.
        /// </summary>
        private FormBuilderComponentDataDto BuildConfigurationDataObjects(ObjectContext objectContext,
            IEntityObjectList<ListUserDefinedControl> userDefinedControlsDB)
        {
            var startComponentList = new List<List<FormBuilderComponentDto>>();
            var columns = new List<FormBuilderComponentDto>();
            var reportConfiguration = new FormBuilderComponentDataDto()
            {
                Layout = "Column",
                ComponentList = new SerializableDynamicColumnListDto()
            };
            
            
            foreach (var control in userDefinedControlsDB)
            {
                if (control.Inactive) continue;
                
                if (control.ControlProperties != null)
                {
                    UserDefinedProcedureNoteDto r;
                    using (var reader = new StringReader(control.ControlProperties))
                    {
                        r = (UserDefinedProcedureNoteDto)_UDCSerializer.Deserialize(reader);
                    }

                    if (r != null)
                    {
                        var regData = r.Control;
                        // When the top-level Control list is empty, the entries of the first
                        // Controls group are copied into it, and any later groups are ignored.
                        if (!regData.Any() && r.Controls.Count > 0)
                        {
                            foreach (var ctr in r.Controls[0].ControlList)
                            {
                                regData.Add(ctr);
                            }
                        }

                        if (regData.Any())
                        {
                            SetUIControlCfgSettings(control, columns, regData, objectContext);
                        }

                    }
                }
                else
                {
                    SetUIControlCfgSettings(control, columns);
                }
            }

            startComponentList.Add(columns);
            // The layout is a list of columns, here always holding exactly one.
            reportConfiguration.ComponentList.SerializableDynamicColumnList= startComponentList;
            return reportConfiguration;
        }

        /// <summary>
        /// WebServiceUrl is null when the SSRSWebServiceUrl product parameter is absent. The server
        /// and database names come from the current server runtime connection, not from the passed
        /// context.
        /// </summary>
        public ReportServiceConfigurationDto
            GetReportServiceConfiguration(ObjectContext objectContext)
        {
            var dto = new ReportServiceConfigurationDto
            {
                WebServiceUrl = ProductParameterUtility
                    .Read(objectContext, SystemGuid.SSRSWebServiceUrl)?.StringValue
            };
            var ctx = ServerRuntimeContext.CurrentRuntimeContext;
            dto.DataSource = ctx.DBConnection.Server;
            dto.Catalog = ctx.DBConnection.Database;



            return dto;
        }

        /// <summary>
        /// reportGuid is text and serves both the ListReport lookup and the RDL filter. The RDL is
        /// the first one for the report, narrowed to the ReportFormat filter's value when that
        /// filter is sent. A non-Excel RDL fills ReportDefinitionUid and the RDL-trimmed
        /// parameters, an Excel RDL returns the DTO with an empty Parameters object, and a missing
        /// RDL logs an error and returns that same empty DTO.
        /// </summary>
        public ReportParametersDto GetReportServiceParameters(ObjectContext objectContext, Guid userId,
            TokenType tokenType, string reportGuid, ReportFiltersListDto filtersListDto)
        {
            var reportParametersDto = new ReportParametersDto();
            reportParametersDto.Parameters = new JObject();

            var listReport = new ListReportFactory(objectContext).FindObject(reportGuid);

            var reportRdlFactory = new ListReportRdlFactory(objectContext);
            ListReportRdl listReportRdl = null;

            // Parameters are built before the RDL is looked up, so the practice name lookup and
            // the find control calls run even when no RDL matches.
            var parameters = GetNameValueCollection(filtersListDto, objectContext, userId, tokenType);
            var reportFormatFilter = filtersListDto.Filters.FirstOrDefault(x => x.Name == "ReportFormat");
            var reportRdlQualifier = new FluentDynamicQualifier();
            reportRdlQualifier.AppendCondition("ReportUid", reportGuid);
            if (reportFormatFilter != null) reportRdlQualifier.AppendCondition("ReportFormat", reportFormatFilter.Value);
            var fetchSpec = new FetchSpecification<ListReportRdl> { Qualifier = reportRdlQualifier.Qualifier };
            listReportRdl = reportRdlFactory.FindFirst(fetchSpec);
            if (listReportRdl != null)
            {
                if (!listReportRdl.ExcelReport)
                {
                    reportParametersDto.ReportDefinitionUid = listReportRdl.ReportRdlUid.ToString();
                    reportParametersDto.Parameters = GetReportParameters(listReport, parameters);
                }
                return reportParametersDto;
            }
            _logger.Error("ReportService GetReportServiceParameters IsFailure Error Rdl not found: " + listReport.Name + " - " + reportGuid);
            return reportParametersDto;
        }

        /// <summary>
        /// The practice-name flag comes from the RDL at ReportRdlIndex. With a ReportFormat filter
        /// it comes instead from the first RDL whose format matches the filter's value ignoring
        /// case, so that value must match one of the report's RDLs.
        /// </summary>
        public ReportExcelDto GetReportExcel(ObjectContext objectContext, Guid userId, TokenType tokenType,
            Guid reportGuid, ReportFiltersListDto filtersListDto)
        {
            var reportExcelDto = new ReportExcelDto();
            var listReport = new ListReportFactory(objectContext).FindObject(reportGuid);
            bool includedPracticeName = false;

            var reportFormatFilter = filtersListDto.Filters.FirstOrDefault(f => f.Name == "ReportFormat");
            if (reportFormatFilter == null)
            {
                includedPracticeName = listReport.ListReportRdlReport[listReport.ReportRdlIndex].IncludePracticeNameParameter;
            }
            else
            {
                includedPracticeName = listReport.ListReportRdlReport.FirstOrDefault(x => string.Equals(x.ReportFormat, reportFormatFilter.Value, StringComparison.OrdinalIgnoreCase)).IncludePracticeNameParameter;
            }

            var parameters = GetNameValueCollection(filtersListDto, objectContext, userId, tokenType, includedPracticeName);
            // ExcelFile and any non-empty PracticeName are removed before the collection reaches
            // ExcelReport.Start.
            parameters.Remove("ExcelFile");

            if (!string.IsNullOrEmpty(parameters["PracticeName"]))
            {
                parameters.Remove("PracticeName");
            }

            using (var excelReport = new ExcelReport())
            {
                excelReport.Initialize(objectContext);
                // Start receives the report and the remaining parameters and returns the file
                // bytes placed in the DTO; the ExcelReport is disposed afterwards.
                var fileBytes = excelReport.Start(null /* owner */, listReport, parameters, null, true, null);
                reportExcelDto.File = fileBytes;
            }

            return reportExcelDto;
        }

        /// <summary>
        /// Turns each submitted filter into one or more keys, after the optional PracticeName key.
        /// NameValueCollection.Add appends rather than replaces, so two filters with the same name
        /// end up as one comma-joined value.
        /// </summary>
        private NameValueCollection GetNameValueCollection(ReportFiltersListDto filtersListDto,
            ObjectContext objectContext, Guid userId, TokenType tokenType, bool includedPracticeName = true)
        {
            var parameters = new NameValueCollection();
            GetPracticeName(objectContext, parameters, includedPracticeName);
            foreach (var filter in filtersListDto.Filters)
            {
                // A Timespan filter named "DOS" yields DOS_StartDate, DOS_EndDate and DOS, the
                // last holding "start|end". With no selection, or the empty Guid, all three keys
                // are added with null values.
                if (filter.ControlType == "Timespan")
                {
                    string startDate;
                    string endDate;
                    string customDateRange;

                    var startDateField = $"{filter.Name}_StartDate";
                    var endDateField = $"{filter.Name}_EndDate";
                    var customDateRangeField = $"{filter.Name}";

                    if (filter.Value.selectedPk != null && filter.Value.selectedPk != Guid.Empty.ToString())
                    {
                        // Lookup timespan
                        var timespanUid = (string)filter.Value.selectedPk;
                        var timespanGuid = new Guid(timespanUid);

                        var timespan = new ListTimespanFactory(objectContext).FindObject(timespanGuid);

                        // A stored timespan with DataXml is resolved to dates by
                        // TimespanCalculator; otherwise the filter's own customDateRange start and
                        // end are parsed. Dates are written in the current culture's default
                        // format, and a missing end date gives text such as "start|".
                        if (timespan != null && timespan.DataXml != null)
                        {
                            var timespanCalculator = new TimespanCalculator(timespan.DataXml);

                            startDate = timespanCalculator.StartDate.ToString();
                            endDate = timespanCalculator.EndDate?.ToString();
                        }
                        else
                        {
                            startDate = DateTime.Parse((string)filter.Value.customDateRange.StartDate).ToString();
                            endDate = DateTime.Parse((string)filter.Value.customDateRange.EndDate).ToString();
                        }

                        customDateRange = $"{startDate}|{endDate}";
                    }
                    else
                    {
                        startDate = null;
                        endDate = null;
                        customDateRange = null;
                    }


                    parameters.Add(startDateField, startDate);
                    parameters.Add(endDateField, endDate);
                    parameters.Add(customDateRangeField, customDateRange);
                }
                else if (filter.ControlType == "FindControl")
                {
                    var findControlKey = "";
                    // filter.Value must be a JSON array of key strings, and each key must parse as
                    // a Guid.
                    var selectedPk = ((JArray)filter.Value).Select(j => (string)j).ToArray();

                    if (selectedPk.Length > 0)
                    {
                        var selectedPkGuid = selectedPk.Select(Guid.Parse).ToArray();

                        // If no find control service resolves for this control and token type, the
                        // filter is skipped entirely and neither of its keys is added.
                        if (!_findControlServiceFactory.TryGet(objectContext, filter.ControlId, tokenType,
                            out var service, out var errorMessage)) continue;
                        
                        var result = service.GetSelectedItems(objectContext, userId, selectedPkGuid);

                        var findControlDisplayVal = result.Result.Rows.Value<JArray>();

                        // The display text is the PrimaryDisplayName column of each returned row,
                        // joined with "; ".
                        findControlKey = string.Join("; ", findControlDisplayVal.Select(item => (string)item[result.Result.PrimaryDisplayName]));
                    }

                    // Check if param is expected to be the uid - Otherwise use the name specified
                    string mainName, findKey;
                    // E.g. "ProviderUid" gives display key Provider and id key ProviderUid, while
                    // "Provider" gives Provider and ProviderUid. The suffix test ignores case, and
                    // a name of three letters or fewer always takes the second form.
                    if (filter.Name.Length > 3 &&
                        string.Compare(filter.Name.Substring(filter.Name.Length - 3, 3), "Uid", true) == 0)
                    {
                        mainName = filter.Name.Substring(0, filter.Name.Length - 3);
                        findKey = filter.Name;
                    }
                    else
                    {
                        mainName = filter.Name;
                        findKey = filter.Name + "Uid";
                    }

                    // The id key gets the selected keys joined by commas, or null when none are
                    // selected; in that case the display key holds an empty string.
                    var findValue = string.Join(",", filter.Value.Values<string>());

                    if (string.IsNullOrEmpty(findValue))
                        findValue = null;

                    parameters.Add(mainName, findControlKey);
                    parameters.Add(findKey, findValue);
                }
                else
                {
                    // Filters of any other control type are passed through as the string form of
                    // their JSON value.
                    parameters.Add(filter.Name, Convert.ToString(filter.Value));
                }
            }

            return parameters;
        }

        /// <summary>
        ///     Gets report parameters from the report definition
        /// </summary>
        protected JObject GetReportParameters(IReportDefinitionProvider reportDefinitionProvider,
            NameValueCollection parameters)
        {
            // Runs first so that CustomerNumber and ReportInstanceUid, when the report's Modifier
            // adds them, are in the collection before it is trimmed to the RDL's parameters.
            HandleReportInstance(reportDefinitionProvider, parameters);

            var result = new JObject();
            var reportDefinition = reportDefinitionProvider.Rdl;
            var validParameters = new List<string>();

            var doc = new XmlDocument();
            doc.LoadXml(reportDefinition);
            // Matching on local-name() ignores XML namespaces, so the query finds ReportParameter
            // elements whatever RDL namespace the definition declares.
            const string xpath = "//*[local-name()='ReportParameters']/*[local-name()='ReportParameter']";

            var rdlParameters = doc.SelectNodes(xpath);
            foreach (XmlElement param in rdlParameters)
            {
                var nullablePrtData = param.SelectSingleNode("*[local-name()='Nullable']");
                // A missing Nullable or AllowBlank element parses as false.
                bool.TryParse(nullablePrtData == null ? null : nullablePrtData.InnerText, out var nullable);
                var allowBlankPrtData = param.SelectSingleNode("*[local-name()='AllowBlank']");
                bool.TryParse(allowBlankPrtData == null ? null : allowBlankPrtData.InnerText, out var allowBlank);
                var rdlParameterName = param.Attributes["Name"].Value;
                // An empty value becomes null for a Nullable parameter and an empty string for an
                // AllowBlank one. When both flags are set null wins, and when neither is set the
                // value is left as it is.
                if (string.IsNullOrEmpty(parameters[rdlParameterName]))
                {
                    if (nullable)
                    {
                        parameters[rdlParameterName] = null;
                    }
                    else if (allowBlank)
                    {
                        parameters[rdlParameterName] = string.Empty;
                    }
                }

                validParameters.Add(rdlParameterName);
            }

            // Only parameters the RDL declares are returned, in RDL order. Extra keys such as
            // PracticeName are dropped unless the RDL declares them, and a declared parameter
            // missing from the collection comes out as JSON null.
            foreach (var prt in validParameters)
            {
                var v = parameters[prt];
                result.Add(new JProperty(prt, v));
            }

            return result;
        }

        /// <summary>
        /// Adds the name of the first PracticeSettings row as PracticeName, but only when
        /// includedPracticeName is set and that name is non-empty; otherwise the collection is left
        /// unchanged.
        /// </summary>
        public void GetPracticeName(ObjectContext objectContext, NameValueCollection parameters, bool includedPracticeName)
        {
            if (includedPracticeName)
            {
                var obj = new PracticeSettingsFactory(objectContext);
                var practices = obj.FindAllObjects();
                if (practices.Count > 0 && !string.IsNullOrEmpty(practices[0].Name))
                {
                    parameters.Add("PracticeName", practices[0].Name);
                }
            }
        }

        /// <summary>
        ///     Handle the storage and merging of report instances
        /// </summary>
        /// <param name="reportDefinitionProvider">The report definition provider</param>
        /// <param name="parameters">The collection of report parameters</param>
        private void HandleReportInstance(IReportDefinitionProvider reportDefinitionProvider,
            NameValueCollection parameters)
        {
            // A provider with no query infos, or with a Modifier other than 3 or 4, leaves the
            // collection untouched.
            foreach (var qInfo in reportDefinitionProvider.ReportQueryInfos)
            {
                // Modifier 3 registers the current parameters with Norsavia and passes the
                // returned transaction id on as ReportInstanceUid. Modifier 4 only makes up a
                // fresh Guid. Any other value adds nothing. Both branches run once per query info
                // and set the values, so a report with two query infos keeps one value per key.
                if (reportDefinitionProvider.Modifier == 3)
                {
                    // CustomerNumber is set before GetNorsaviaReportData runs, so it is part of
                    // the parameters serialized into that request.
                    parameters[@"CustomerNumber"] =
                        GetCustomerNumber(reportDefinitionProvider);
                    var reportInstanceUid =
                        GetNorsaviaReportData(parameters, qInfo.ResultSetName);
                    parameters["ReportInstanceUid"] = reportInstanceUid.ToString();
                }
                else if (reportDefinitionProvider.Modifier == 4)
                {
                    parameters[@"CustomerNumber"] =
                        GetCustomerNumber(reportDefinitionProvider);
                    parameters["ReportInstanceUid"] = Guid.NewGuid().ToString();
                }
            }
        }

        /// <summary>
        /// Wraps the serialized parameters in a request element holding the action, a fresh
        /// RequestId and the contents, and returns the transaction id the call gives back. The
        /// parameters XML is assigned as inner text, so its markup is escaped inside the request.
        /// </summary>
        private Guid GetNorsaviaReportData(NameValueCollection parameters, string transmissionType)
        {
            var requestContents = ParametersToXml(parameters);
            var xmlRequest = new XmlDocument();
            var requestXmlNode = xmlRequest.CreateElement("request");
            xmlRequest.AppendChild(requestXmlNode);

            var actionNode = xmlRequest.CreateElement("action");
            // The action name and the call path below are chosen together. With a client runtime
            // context the request goes through the sync task manager; otherwise the Norsavia
            // utility is called in process.
            actionNode.InnerText = ClientRuntimeContext.CurrentRuntimeContext != null
                ? "SearchAuditCompressed"
                : "SearchAuditAsync";
            requestXmlNode.AppendChild(actionNode);

            var requestIdNode = xmlRequest.CreateElement("RequestId");
            requestIdNode.InnerText = Guid.NewGuid().ToString();
            requestXmlNode.AppendChild(requestIdNode);

            var contentsNode = xmlRequest.CreateElement("contents");
            contentsNode.InnerText = requestContents;
            requestXmlNode.AppendChild(contentsNode);

            Guid norsaviaTransactionId;

            if (ClientRuntimeContext.CurrentRuntimeContext != null)
            {
                // transmissionType is the ResultSetName of the query info that
                // HandleReportInstance is processing.
                norsaviaTransactionId = cyviRix.Framework.Service.SyncTaskManagerClient.StartSyncTaskWithMethod<Guid>(
                    PRMServerContext.Current,
                    "cyviRix.FrameworkBO.Util.NorsaviaUtil",
                    "CallNorsaviaSyncForReporting",
                    transmissionType, xmlRequest.OuterXml, 5);
            }
            else
            {
                norsaviaTransactionId = Activation.TypeResolver
                    .CreateInstance<cyviRix.Framework.Interfaces.INorsaviaUtil>(
                        "cyviRix.FrameworkBO.Util.NorsaviaUtil").CallNorsaviaSyncForReportingInterface(PRMServerContext.Current.PrmDatabase, transmissionType, xmlRequest.OuterXml);
            }

            return norsaviaTransactionId;
        }

        /// <summary>
        /// Writes one child element per key under a parameters root, so each key must be a valid
        /// XML element name. Keys containing "Date" (case-sensitive) are parsed with the current
        /// culture, converted to UTC and written as short date plus short time. A null value under
        /// such a key skips that key entirely.
        /// </summary>
        private static string ParametersToXml(NameValueCollection parameters)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateElement("parameters"));
            foreach (var key in parameters.AllKeys)
            {
                XmlNode x = doc.CreateElement(key);

                if (key.Contains("Date"))
                {
                    if (parameters[key] == null) continue;
                    var storedDateTime = DateTime.Parse(parameters[key]);
                    var universalDateTime = storedDateTime.ToUniversalTime();
                    x.InnerText = universalDateTime.ToShortDateString() + " " + universalDateTime.ToShortTimeString();
                }
                else
                {
                    x.InnerText = parameters[key];
                }

                doc.DocumentElement?.AppendChild(x);
            }

            return doc.OuterXml;
        }

        /// <summary>
        /// Runs the reportsGetCustomerNumber command against the provider's context; any non-string
        /// result, such as null or DBNull, gives an empty customer number.
        /// </summary>
        private string GetCustomerNumber(IReportDefinitionProvider reportDefinitionProvider)
        {
            var command = new Neo.Database.DbObjectContextCommand("reportsGetCustomerNumber");
            var result = reportDefinitionProvider.Context.DbDataStore.ExecuteScalar(command);

            if (result is string) return (string)result;
            return "";
        }
        /// <summary>
        /// Each flag is checked on its own, so one call can write the same prefixed message at
        /// info, debug and error level. An empty message, or a call with no flag set, writes
        /// nothing.
        /// </summary>
        public void Logger(string logMessage, bool bInfo = false, bool bDebug = false, bool bError = false)
        {
            if (!string.IsNullOrEmpty(logMessage))
            {

                string message = LogEntryPrefix + logMessage;
                if (bInfo && _logger.IsInfoEnabled) _logger.Info(message);
                if (bDebug && _logger.IsDebugEnabled) _logger.Debug(message);
                if (bError && _logger.IsErrorEnabled) _logger.Error(message);
            }
        }
        
        /// <summary>
        /// Resolves the laboratory, then the report id it names, then the report itself, and
        /// returns a failure message at the first step that finds nothing. Only when all three
        /// exist is the report rendered.
        /// </summary>
        public CommandResult<LabReportResponseDto> GetLabReport(ObjectContext objectContext, LabReportRequestDto labReportRequest)
        {
            var laboratory = GetLaboratory(objectContext, labReportRequest.LaboratoryId);
            if (laboratory == null)
            {
                return CommandResult.Failure<LabReportResponseDto>("Laboratory not found.");
            }

            var reportUid = GetReportUid(laboratory, labReportRequest);
            if (reportUid == Guid.Empty)
            {
                return CommandResult.Failure<LabReportResponseDto>(GetReportNotDefinedMessage(labReportRequest.IsSpecimen));
            }

            var report = GetReport(objectContext, reportUid);
            if (report == null)
            {
                return CommandResult.Failure<LabReportResponseDto>("Report not available.");
            }

            return GenerateLabReportResponse(report, laboratory, labReportRequest);
        }

        private ListLaboratory GetLaboratory(ObjectContext objectContext, Guid laboratoryId)
        {
            var factory = new ListLaboratoryFactory(objectContext);
            return factory.FindUnique("LaboratoryUid = {0}", laboratoryId);
        }

        /// <summary>
        /// A specimen request uses the laboratory's specimen label report and any other request
        /// uses its regular report. An unset id is the empty Guid, which GetLabReport answers with
        /// a not-defined message.
        /// </summary>
        private Guid GetReportUid(ListLaboratory laboratory, LabReportRequestDto labReportRequest)
        {
            return labReportRequest.IsSpecimen ? laboratory.SpecimenLabelUid : laboratory.ReportUid;
        }

        private string GetReportNotDefinedMessage(bool isSpecimen)
        {
            return isSpecimen ? "Requested Specimen Report not defined." : $"Requested Report not defined.";
        }

        private ListReport GetReport(ObjectContext objectContext, Guid reportUid)
        {
            var factory = new ListReportFactory(objectContext);
            return factory.FindObject(reportUid);
        }

        /// <summary>
        /// The report's definition is set to its own ReportRdl before the printer is initialized.
        /// The export then runs with only VisitUid and LaboratoryUid against the service's
        /// DBContext, and the printer is disposed once the bytes are taken.
        /// </summary>
        private CommandResult<LabReportResponseDto> GenerateLabReportResponse(
            ListReport report, ListLaboratory laboratory, LabReportRequestDto labReportRequest)
        {
            report.SetReportDefinition(report.ReportRdl.ReportRdlUid);
            using (var printer = new PrmLocalReportPrinter())
            {
                printer.Initialize(report);

                var parameters = new NameValueCollection
                {
                    { "VisitUid", labReportRequest.VisitId.ToString() },
                    { "LaboratoryUid", labReportRequest.LaboratoryId.ToString() }
                };

                var reportBytes = printer.ExportReportBytes(_dbContextProvider.DBContext, parameters);

                return CommandResult.Success(new LabReportResponseDto
                {
                    Content = reportBytes,
                    LaboratoryName = laboratory.Name
                });
            }
        }
    }
}
