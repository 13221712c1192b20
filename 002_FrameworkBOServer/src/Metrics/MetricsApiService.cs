/*
 * Posts a tutorial usage metric for a person to the metrics repository. PostTutorialMetric copies
 * the person's name into the DTO, serializes it to JSON and reads the metric type and subtype from
 * two product parameters. PostDirectly wraps the value in a MetricDto that carries the account's
 * name and id from the registration license service. If the object context or either parameter is
 * missing, nothing is posted and success is still returned.
 */
using System;
using System.Threading.Tasks;
using AppService.Core.Models.FND.Metric;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Metrics;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.ProductParameters;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;

namespace FrameworkBO.Server.Metrics
{
    public class MetricsApiService : IMetricsApiService
    {
        protected IMetricsRepository _metricsRepository;
        protected IRegistrationCustomerLicenseService _registrationCustomerLicenseService;
        protected IAppServerDbContext _dbContext;

        public MetricsApiService(IAppServerDbContext dbContextProvider, IMetricsRepository metricsRepository, IRegistrationCustomerLicenseService registrationCustomerLicenseService)
        {
            _dbContext = dbContextProvider;
            _metricsRepository = metricsRepository;
            _registrationCustomerLicenseService = registrationCustomerLicenseService;
        }

        public async Task<CommandResult> PostTutorialMetric(PostTutorialMetricDto model)
        {
            // The await sits inside the using block, so the object context stays open until the
            // upload finishes and is disposed only afterwards.
            using (var objectContext = _dbContext.DBContext.GetObjectContext(manager: "MetricsExportJob.ExportMetrics"))
            {
                if (objectContext != null)
                {
                    var person = new PersonFactory(objectContext).FindObject(model.Id);
                    // The name is set before serialization so that it is part of the JSON value.
                    model.Name = person.Name;

                    var value = JsonConvert.SerializeObject(model);

                    var productParameterTutorialType = ProductParameterUtility.ReadByName(objectContext, "Metrics.Type.Tutorial");
                    var productParameterTutorialSubType = ProductParameterUtility.ReadByName(objectContext, "Metrics.SubType.Tutorial");

                    // Both parameters must exist; otherwise control falls through to
                    // CommandResult.Success without posting anything.
                    if (productParameterTutorialType != null && productParameterTutorialSubType != null)
                    {
                        return await PostDirectly(objectContext, productParameterTutorialType.StringValue, productParameterTutorialSubType.StringValue, value, qualifier: "JSON");
                    }
                }
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// qualifier labels the format of value: the tutorial path passes "JSON", and other callers
        /// get "string".
        /// </summary>
        private async Task<CommandResult> PostDirectly(Neo.Core.ObjectContext objectContext, string type, string subType,
            string value, string qualifier = "string")
        {
            var account = _registrationCustomerLicenseService.ReadAccount();
            var clientName = account.GetAccountName();
            var externalId = account.GetAccountId();

            // The client is identified by the account id and name, not by the person. Start and
            // end are both today's local date as yyyy-MM-dd, so each metric covers a single day.
            var metric = new MetricDto
            {
                ApplicationName = "Dralano",
                MetricTypeName = type,
                MetricSubTypeName = subType,
                Client = new MetricClientDto()
                {
                    ExternalIdType = "SalesforceId",
                    ExternalId = externalId,
                    Name = clientName,
                    IsVar = false
                },
                ActivityStartDate = DateTime.Now.ToString("yyyy-MM-dd"),
                ActivityEndDate = DateTime.Now.ToString("yyyy-MM-dd"),
                ValueQualifier = qualifier,
                Value = value
            };

            return await _metricsRepository.UploadDralanoMetric(objectContext, metric);
        }
    }
}
