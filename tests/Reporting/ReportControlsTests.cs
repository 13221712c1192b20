/*
 * Seeds reports with user-defined controls or an RDL definition, then runs the report service from
 * the composition root on the started server's database. The first test checks that the active
 * controls in a report's group become a serialized component list. That list is saved as a UI
 * configuration whose Uid is written back to the report, and a second call returns the same
 * configuration unchanged. The second test checks that report parameters follow the RDL's
 * declaration order and are filled from matching filters or practice settings. Blank and null
 * rules are applied, and filters with no matching parameter are dropped.
 */
using System;
using System.IO;
using System.Linq;
using AppService.Core.Models.Security;
using AppService.Core.Models.SSRS;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Reports;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FrameworkBO.Tests.Reporting
{
    /// <summary>
    /// Reports: a report's filter form is built from its user-defined controls (their stored control XML,
    /// flat or grouped), saved as a published UI configuration and linked to the report, which later calls read back;
    /// running a report takes the parameters its definition declares, filled from the filters and the practice.
    /// </summary>
    [Collection("Start")]
    public class ReportControlsTests
    {
        [Fact]
        public void ReportFormIsBuiltFromItsActiveControlsSavedAndLinkedToTheReport()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                // Control types are matched by name: CHECKBOX and TEXT come out as Checkbox and
                // Textbox components.
                var checkbox = new ListControlTypeFactory(context).CreateObject();
                checkbox.Name = "CHECKBOX";
                var text = new ListControlTypeFactory(context).CreateObject();
                text.Name = "TEXT";
                // The group Uid is a bare Guid that ties the report to its controls; no group row
                // is created for it.
                var group = Guid.NewGuid();
                var report = new ListReportFactory(context).CreateObject();
                report.Name = "Visits by provider";
                report.Inactive = false;
                report.UserDefinedControlGroupUid = group;
                // The checkbox XML holds a single Control element, while the text control's XML
                // wraps it in a Controls element. Both shapes are read: CheckedByDefault becomes
                // isChecked, Required becomes isRequired, and DefaultText becomes text.
                AddControl(context, group, 1, checkbox, "IncludeVoided", false,
                    "<UserDefinedControls><Control><CheckedByDefault>true</CheckedByDefault><Required>false</Required></Control></UserDefinedControls>");
                AddControl(context, group, 2, text, "Comment", false,
                    "<UserDefinedControls><Controls><Control><DefaultText>none</DefaultText><MaxLength>20</MaxLength><MultiLine>false</MultiLine><Required>true</Required></Control></Controls></UserDefinedControls>");
                // The inactive control, which has no properties XML, is left out of the form, so
                // only two components come back.
                AddControl(context, group, 3, text, "Retired", true, null);
                context.SaveChanges();

                var service = scope.GetService<IReportService>();
                // A fresh context is passed so the service reads the saved rows, and .Result waits
                // for the async call.
                var controls = service.GetControlsByReport(new ObjectContext(), report.ReportUid).Result;

                Assert.NotEqual(Guid.Empty, controls.UIConfigurationId);
                // Components sit under ComponentList, then the first SerializableDynamicColumnList
                // entry, in SortOrder: 1, then 2.
                var components = controls.Data["ComponentList"]["SerializableDynamicColumnList"][0];
                Assert.Equal(new[] { "IncludeVoided", "Comment" }, components.Select(c => (string)c["Id"]));
                Assert.Equal("Checkbox", (string)components[0]["ComponentType"]);
                Assert.True((bool)components[0]["Config"]["isChecked"]);
                Assert.Equal("Textbox", (string)components[1]["ComponentType"]);
                Assert.True((bool)components[1]["Config"]["isRequired"]);
                Assert.Equal("none", (string)components[1]["Config"]["text"]);
                // The configuration's Uid is stored on the report row, read here through a fresh
                // context.
                Assert.Equal(controls.UIConfigurationId, new ListReportFactory(new ObjectContext()).FindObject(report.ReportUid).UIConfigurationUid);

                // A second call must reuse the linked configuration, returning the same Uid and
                // identical serialized data rather than a new configuration.
                var again = service.GetControlsByReport(new ObjectContext(), report.ReportUid).Result;
                Assert.Equal(controls.UIConfigurationId, again.UIConfigurationId);
                Assert.Equal(controls.Data.ToString(), again.Data.ToString());
            }
        }

        [Fact]
        public void ReportParametersFollowTheRdlDeclaredOrderAndItsBlankRules()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(server.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                // The practice settings name is the only source for PracticeName, since no filter
                // supplies it.
                new PracticeSettingsFactory(context).CreateObject().Name = "Lakeside Family Practice";
                var report = new ListReportFactory(context).CreateObject();
                report.Name = "Open orders";
                // Declared parameters: PracticeName and ProviderName are plain strings, StartNote
                // is nullable and allows blanks, and Comment allows blanks only.
                report.Rdl = "<Report xmlns=\"http://schemas.microsoft.com/sqlserver/reporting/2016/01/reportdefinition\"><ReportParameters>" +
                    "<ReportParameter Name=\"PracticeName\"><DataType>String</DataType></ReportParameter>" +
                    "<ReportParameter Name=\"ProviderName\"><DataType>String</DataType></ReportParameter>" +
                    "<ReportParameter Name=\"StartNote\"><DataType>String</DataType><Nullable>true</Nullable><AllowBlank>true</AllowBlank></ReportParameter>" +
                    "<ReportParameter Name=\"Comment\"><DataType>String</DataType><AllowBlank>true</AllowBlank></ReportParameter>" +
                    "</ReportParameters></Report>";
                // The RDL row links the report to a PDF output, and its Uid comes back as the
                // report definition Uid.
                var rdl = new ListReportRdlFactory(context).CreateObject();
                rdl.ReportUid = report.ReportUid;
                rdl.ReportFormat = "PDF";
                context.SaveChanges();

                var filters = new ReportFiltersListDto();
                filters.Filters.Add(new ReportFilterDto { Name = "ProviderName", ControlType = "Text", Value = new JValue("Smith") });
                filters.Filters.Add(new ReportFilterDto { Name = "Comment", ControlType = "Text", Value = new JValue("") });
                // A filter that names no declared parameter is dropped from the result.
                filters.Filters.Add(new ReportFilterDto { Name = "NotInTheReport", ControlType = "Text", Value = new JValue("x") });
                var result = scope.GetService<IReportService>().GetReportServiceParameters(new ObjectContext(), Guid.NewGuid(), default(TokenType),
                    report.ReportUid.ToString(), filters);

                Assert.Equal(rdl.ReportRdlUid.ToString(), result.ReportDefinitionUid);
                // The order follows the RDL's ReportParameter elements, not the order in which the
                // filters were added.
                Assert.Equal(new[] { "PracticeName", "ProviderName", "StartNote", "Comment" }, result.Parameters.Properties().Select(p => p.Name));
                Assert.Equal("Lakeside Family Practice", (string)result.Parameters["PracticeName"]);
                Assert.Equal("Smith", (string)result.Parameters["ProviderName"]);
                // StartNote has no filter and is nullable, so it comes out as JSON null.
                Assert.Equal(JTokenType.Null, result.Parameters["StartNote"].Type);
                // Comment's empty filter value is kept as an empty string, and the parameter
                // allows blanks.
                Assert.Equal("", (string)result.Parameters["Comment"]);
            }
        }

        /// <summary>
        /// Creates one control row in the given group, with its label set to its name. properties
        /// may be null for a control without XML.
        /// </summary>
        private static void AddControl(ObjectContext context, Guid group, int sortOrder, ListControlType type, string name, bool inactive, string properties)
        {
            var control = context.CreateObject<ListUserDefinedControl>();
            control.UserDefinedControlGroupUid = group;
            control.SortOrder = sortOrder;
            control.ControlType = type;
            control.Name = name;
            control.Label = name;
            control.Inactive = inactive;
            control.ControlProperties = properties;
        }
    }
}
