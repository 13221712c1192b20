/*
 * Presents a scheduled report job as its id plus the report, UI filter, recipients and output form
 * read from the job's XML method parameters. A caller creates the object and then calls
 * ParseMethodParams with the JobSchedule to fill the MethodParams fields; until then they hold
 * their defaults, such as Guid.Empty and null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FindControl
{
    public class FcScheduledReportDto
    {
        public string Id { get; set; }
        public string MethodParamsOutputFormType { get; set; }
        public List<Guid> MethodParamsRecipientUids { get; set; }
        public Guid MethodParamsReportUid { get; set; }
        public Guid MethodParamsUiFilterUid { get; set; }

        /// <summary>
        /// Unpacks the report parameters that <see cref="JobSchedule.SetMethodParamsForScheduledReport"/> stored in the
        /// schedule's MethodParams; a schedule without them leaves the fields as they are.
        /// </summary>
        public void ParseMethodParams(JobSchedule jobSchedule)
        {
            // Null or empty text returns early and leaves every field unchanged, while a null
            // jobSchedule throws here.
            if (string.IsNullOrEmpty(jobSchedule.MethodParams))
            {
                return;
            }
            ScheduledReportMethodParamsObject methodParams;
            using (var reader = new StringReader(jobSchedule.MethodParams))
            {
                // XmlSerializer rebuilds a ScheduledReportMethodParamsObject from the XML text;
                // malformed XML throws InvalidOperationException, which is not caught here.
                methodParams = (ScheduledReportMethodParamsObject)new XmlSerializer(typeof(ScheduledReportMethodParamsObject)).Deserialize(reader);
            }
            // The fields are assigned only after deserializing succeeds, so a failed parse leaves
            // all four untouched.
            MethodParamsReportUid = methodParams.ReportUid;
            MethodParamsUiFilterUid = methodParams.UiFilterUid;
            MethodParamsRecipientUids = methodParams.RecipientUids;
            MethodParamsOutputFormType = methodParams.OutputFormType;
        }
    }
}
