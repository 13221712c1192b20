/*
 * Loads Promoting Interoperability summary rows for the home dashboard by choosing a stored
 * procedure, working out a reporting date range and calling that procedure with a provider filter.
 * GetPromoteInteropRecords drives the flow. It picks the procedure from the stage version through
 * GetLoadProcName and falls back to the product parameter read by GetLoadProcNameFromDb. It then
 * resolves the dates through GetStartAndEndDates before fetching. Each failing check returns a
 * failure result with a message. GetPromoteInteropTitle reads the same product parameter row,
 * named by PARAMETER_NAME, to build the title text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Framework;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.HomeDashboard;
using AppService.Core.Models.PromoteInterop;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.HomeDashboard.PromoteInterop
{
    public class HdPromoteInteropService : IHdPromoteInteropService
    {
        /// <summary>
        /// Maps the numeric stage version sent by callers to a yearly procedure; only these three
        /// values select a procedure in GetLoadProcName.
        /// </summary>
        private enum StageVersion
        {
            PI2023 = 6,
            PI2022 = 7,
            PI2021 = 8
        }

        // Dbprocedure switches based on the input stageVersion.
        private const string PI_2023_MU_LOAD_DBPROC = "2023PI_Master_DesktopControl";
        private const string PI_2022_MU_LOAD_DBPROC = "2022PI_Master_DesktopControl";
        private const string PI_2021_MU_LOAD_DBPROC = "2021PI_Master_DesktopControl";

        /// <summary>
        /// Seconds passed as the command timeout to both fetch calls in GetPromoteInteropRecords,
        /// allowing a procedure run of up to five minutes.
        /// </summary>
        private static int LOAD_TIMEOUT_SECONDS = 300;

        /// <summary>
        /// Name of the product parameter row; its StringValue supplies the fallback procedure name
        /// and its IntegerValueNull supplies the number shown in the title.
        /// </summary>
        private const string PARAMETER_NAME = "Promoting Interoperability";

        public CommandResult<IEnumerable<PromoteInteropDto>> GetPromoteInteropRecords(ObjectContext objectContext, PromoteInteropSearchDto promoteInteropSearchDto)
        {
            if (objectContext == null)
            {
                return CommandResult.Failure<IEnumerable<PromoteInteropDto>>("ObjectContext has not been initialized.");
            }

            if (promoteInteropSearchDto == null)
            {
                return CommandResult.Failure<IEnumerable<PromoteInteropDto>>("PromoteInteropSearchDto has not been initialized.");
            }

            string loadProcName = GetLoadProcName(promoteInteropSearchDto.StageVersion);

            if (string.IsNullOrEmpty(loadProcName))
            {
                // couldn't get store proc from Stage Version -- get it from the database
                loadProcName = GetLoadProcNameFromDb(objectContext);
            }

            // Reached when the stage version is unknown and the parameter row is missing or has no
            // StringValue.
            if (string.IsNullOrEmpty(loadProcName))
            {
                return CommandResult.Failure<IEnumerable<PromoteInteropDto>>($"Invalid Stage Version {promoteInteropSearchDto.StageVersion} or DbLoadProcName.");
            }

            // Continues only when both dates were set, which is why the fetch calls below can use
            // .Value without a check.
            if (!GetStartAndEndDates(objectContext, promoteInteropSearchDto, out DateTime? startDate, out DateTime? endDate))
            {
                return CommandResult.Failure<IEnumerable<PromoteInteropDto>>("Invalid date range.");
            }

            List<PromoteInteropDto> promoteInteropDtos = null;
            IList ds = null;

            // Provider ids are joined with commas, e.g. ids a and b give a,b; a null or empty
            // array gives null, which selects the load-all branch.
            string searchInput = (promoteInteropSearchDto.ProviderIds?.Length > 0) ? string.Join(",", promoteInteropSearchDto.ProviderIds) : null;

            if (string.IsNullOrEmpty(searchInput))
            {
                // load all results
                ds = objectContext.FetchEntityListWithTimeout(loadProcName, LOAD_TIMEOUT_SECONDS,
                                                              "@ProviderUid", DBNull.Value,
                                                              "@RptTimespan_StartDate", startDate.Value.ToString("MM/dd/yyyy"),
                                                              "@RptTimespan_EndDate", endDate.Value.ToString("MM/dd/yyyy"),
                                                              "@ProviderBilling", false,
                                                              "@ProviderRendering", false);
            }
            else
            {
                // Exactly one of the two provider flags is true in a search: true here sets
                // @ProviderBilling and clears @ProviderRendering, and false does the reverse.
                var billingProviderSelected = promoteInteropSearchDto.BillingProviderSelected;

                // load search results
                ds = objectContext.FetchEntityListWithTimeout(loadProcName, LOAD_TIMEOUT_SECONDS,
                                                              "@ProviderUid", searchInput,
                                                              "@RptTimespan_StartDate", startDate.Value.ToString("MM/dd/yyyy"),
                                                              "@RptTimespan_EndDate", endDate.Value.ToString("MM/dd/yyyy"),
                                                              "@ProviderRendering", !billingProviderSelected,
                                                              "@ProviderBilling", billingProviderSelected);
            }

            promoteInteropDtos = new List<PromoteInteropDto>();

            // A result of any other list type, or an empty one, leaves the list empty, so an empty
            // list is returned rather than a failure.
            if (ds is IEntityObjectList<MeaingfulUseSummaryCoreAndMenuSet> muSummaries && muSummaries.Count > 0)
            {
                promoteInteropDtos = muSummaries.Select(x => PromoteInteropMap.Map(x)).ToList();
            }

            return promoteInteropDtos;
        }

        public CommandResult<string> GetPromoteInteropTitle(ObjectContext objectContext)
        {
            if (objectContext == null)
            {
                return CommandResult.Failure<string>("ObjectContext has not been initialized.");
            }

            var parameter = new ListProductParameterFactory(objectContext).FindFirst("ParameterName = {0}", PARAMETER_NAME);

            // When no parameter row exists, the null-conditional yields null, which concatenates
            // as empty text and leaves the fixed title with a trailing space; a row whose
            // IntegerValueNull is null gives the same text.
            return "Promoting Interoperability "  + parameter?.IntegerValueNull.ToString();
        }

        /// <summary>
        /// Any int can be cast to the enum, so values other than 6, 7 and 8 fall to the default arm
        /// and return null, e.g. 5 gives null.
        /// </summary>
        private static string GetLoadProcName(int stageVersion) =>
            ((StageVersion)stageVersion) switch
            {
                StageVersion.PI2021 => PI_2021_MU_LOAD_DBPROC,
                StageVersion.PI2022 => PI_2022_MU_LOAD_DBPROC,
                StageVersion.PI2023 => PI_2023_MU_LOAD_DBPROC,
                _ => null
            };

        private static string GetLoadProcNameFromDb(ObjectContext objectContext) =>
            new ListProductParameterFactory(objectContext)
                         .FindFirst("ParameterName = {0}", PARAMETER_NAME)?
                         .StringValue;

        private bool GetStartAndEndDates(ObjectContext objectContext, PromoteInteropSearchDto promoteInteropSearchDto, out DateTime? startDate, out DateTime? endDate)
        {
            // Out parameters must be assigned on every path, so both start as null and stay null
            // whenever false is returned.
            startDate = default;
            endDate = default;
            
            if (!promoteInteropSearchDto.TimespanId.HasValue)
            {
                return false;
            }

            bool validDate = false;
            if (promoteInteropSearchDto.TimespanId.Value == SystemGuid.ListTimespanCustomDates)
            {
                var start = promoteInteropSearchDto.StartDate;
                var end = promoteInteropSearchDto.EndDate;
                
                // Equal dates pass, e.g. a start and end on the same day make a one-day range; a
                // missing date or a start after the end fails.
                validDate = start.HasValue && end.HasValue && start.Value <= end.Value;
                
                if (validDate)
                {
                    startDate = start.Value;
                    endDate = end.Value;
                }
            }
            else
            {
                // load timespan
                var timespan = objectContext.GetObjectFromTable<ListTimespan>(promoteInteropSearchDto.TimespanId, ObjectContext.LoadRules.IfNotCached);

                // A missing timespan row, or one without DataXml, leaves validDate false; for
                // stored timespans only the presence of both calculated dates is checked.
                if (timespan?.DataXml != null)
                {
                    var timespanCalculator = new TimespanCalculator(timespan.DataXml);
                    validDate = timespanCalculator.StartDate.HasValue && timespanCalculator.EndDate.HasValue;

                    if (validDate)
                    {
                        startDate = timespanCalculator.StartDate.Value;
                        endDate = timespanCalculator.EndDate.Value;
                    }
                }
            }
            
            return validDate;
        }
    }
}
