/*
 * Builds the title text shown for a visit or a patient. For a visit, the user's form-title setting
 * (or a shared fallback, or the built-in XML) supplies a prefix template and an XML column list.
 * The template's [Name] placeholders are filled from the ViewFormTitleVisit row. GetCaption walks
 * the column list in order, taking vitals from the visit's chosen observation order and other
 * values from the view row. Empty values are skipped and each column's prefix acts as a separator.
 * If the caption ends up empty, the clinical note type name or visit date and the patient's own
 * caption are used instead; a patient title is just the patient's caption.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.Services.Visits;
using Neo.Core;
using System.Text.RegularExpressions;
using Neo.Extensions;
using Match = System.Text.RegularExpressions.Match;
using static System.Net.WebRequestMethods;
using AutoMapper;

namespace cyviRix.FrameworkBO.Services.Visits
{
    public class FormTitleService : IFormTitleService
    {
        /// <summary>
        /// Column names that are read as vital-sign observation values instead of from the view
        /// row. The Guid is the ObservationItemUid queried for that column.
        /// </summary>
        private readonly Dictionary<string, Guid> _visitVitalsKey =
            new Dictionary<string, Guid> {
                 { "Temperature", SystemGuid.Vital_MetricTemp },
                 { "Height", SystemGuid.Vital_MetricHeight },
                 { "Weight", SystemGuid.Vital_MetricWeight },
                 { "RespiratoryRate", SystemGuid.Vital_RR },
                 { "HeartRate", SystemGuid.Vital_HR_Value_Sitting },
                 { "BloodPressure", SystemGuid.Vital_MetricBloodPressure1 },
                 { "Bmi", SystemGuid.Vital_BMI }
            };

        /// <summary>
        /// Used when no form-title setting is found. GetCaption reads only the column elements.
        /// Each prefix is written before its value only when earlier text exists, so "/" separates
        /// values and "/DOB:" labels the birth date.
        /// </summary>
        private string columnValueDefault = @"<root>
  <default profile=""practice"" prefix=""[VisitDate]"" tablename=""ViewFormTitleVisit"" uidname=""VisitUid"">
    <column name=""FullName"" prefix="""" />
    <column name=""ExternalID"" prefix=""/"" />
    <column name=""MedicalRecordNumber"" prefix=""/"" />
    <column name=""Age"" prefix=""/"" />
    <column name=""Birthdate"" prefix=""/DOB:"" />
    <column name=""Gender"" prefix=""/"" />
    <column name=""InsuranceCarrier"" prefix=""/"" />
    <column name=""InsurancePlan"" prefix="" "" />
    <column name=""AppointmentStatus"" prefix=""/"" />
    <column name=""Weight"" prefix=""/"" />
    <column name=""Height"" prefix=""/"" />
    <column name=""Temperature"" prefix=""/T-"" />
    <column name=""RespiratoryRate"" prefix=""/RR-"" />
    <column name=""HeartRate"" prefix=""/HR-"" />
    <column name=""BloodPressure"" prefix=""/BP-"" />
  </default>
</root>";

        /// <summary>
        /// Every lookup runs before the null checks. A missing user is reported ahead of a missing
        /// visit, and a missing view row is also reported as "Visit not found".
        /// </summary>
        public async Task<CommandResult<string>> GetFormTitleForVisitAsync(ObjectContext objectContext, Guid userUid,
            Guid visitUid, bool displayMetrics)
        {
            var viewFormTitle = GetViewFormTitleVisit(objectContext, visitUid);
            var visit = objectContext.GetObject<Visit>(visitUid);
            var user = objectContext.GetObject<UserPRM>(userUid);
            var observationOrderUid = GetObservationOrderForVisit(objectContext, visitUid);

            if (user == null) return CommandResult.Failure<string>("User not found");
            if (visit == null || viewFormTitle == null) return CommandResult.Failure<string>("Visit not found");

            // With no setting at all, relFormTitle is null: the prefix becomes empty and the
            // caption uses columnValueDefault.
            var relFormTitle = GetRelFormTitleUserSetting(objectContext, user.UserSettingUid);
            string prefix = GetPrefix(objectContext, relFormTitle?.Prefix, viewFormTitle, visit);
            string caption = GetCaption(objectContext, viewFormTitle, relFormTitle, visit, observationOrderUid, displayMetrics);

            if (string.IsNullOrEmpty(caption))
            {
                // The template prefix is discarded here and replaced by the note type name, or the
                // visit date when the visit has no note type.
                prefix = visit.ClinicalNoteType?.Name ?? visit.VisitDate.ToShortDateString();
                caption = await visit.Patient.GetCaptionAsync(visit.AccountUid);
            }

            // " - " is inserted only when the prefix is non-empty. Example: prefix "FND" and
            // caption "A/B" give "FND - A/B", while an empty prefix gives "A/B".
            return prefix + (!string.IsNullOrEmpty(prefix) ? " - " : "") + caption;
        }

        public async Task<CommandResult<string>> GetFormTitleForPatientAsync(ObjectContext objectContext, Guid patientUid)
        {
            var patient = objectContext.GetObject<Patient>(patientUid);
            if (patient == null) return CommandResult.Failure<string>("Patient not found");
            
            var caption = await patient.GetCaptionAsync();

            return caption;
        }

        /// <summary>
        /// Returns Guid.Empty when the visit has no orders, or when several exist and none holds a
        /// vitals item.
        /// </summary>
        private Guid GetObservationOrderForVisit(ObjectContext objectContext, Guid visitUid)
        {
            var finalSpec = new FetchSpecification<ObservationOrder>
            {
                Qualifier = Qualifier.Format("VisitUid = {0}", visitUid),
                Spans = new string[] {
                    "ObservationValueObservationOrder",
                    "ObservationValueObservationOrder.ObservationItem"
                }
            };

            var observationOrderList = objectContext.GetObjects<ObservationOrder>(finalSpec);
            // The descending comparer puts the newest order first, so the search below finds the
            // most recent order that holds vitals.
            if (observationOrderList != null && observationOrderList.Count > 1)
                observationOrderList.Sort(new ObservationDateTimeComparer(true));

            if (observationOrderList != null)
            {
                // A single order is returned even if it has no vitals item.
                if (observationOrderList.Count == 1)
                    return observationOrderList.First().ObservationOrderUid;
                else if (observationOrderList.Count > 1)
                {
                    ObservationOrder observationOrder = observationOrderList.OfType<ObservationOrder>()
                        .FirstOrDefault(t =>
                        {
                            if (t.ObservationValueObservationOrder.Count > 0)
                            {
                                // The IsDBNullValue check keeps IsVitals from being read when that
                                // column is null.
                                if (t.ObservationValueObservationOrder.OfType<ObservationValue>()
                                .Any(s => s.ObservationItem != null && !s.ObservationItem.IsDBNullValue("IsVitals") && s.ObservationItem.IsVitals))
                                {
                                    return true;
                                }
                            }

                            return false;
                        });

                    if (observationOrder == null)
                        return Guid.Empty;

                    return observationOrder.ObservationOrderUid;
                }
                
            }

            return Guid.Empty; 
        }

        private ViewFormTitleVisit GetViewFormTitleVisit(ObjectContext objectContext, Guid visitUid)
        {
            var viewFormTitlesVisitSpec = new FetchSpecification<ViewFormTitleVisit>
            {
                Qualifier = Qualifier.Format("Uid = {0}", visitUid)
            };

            return objectContext.GetObject<ViewFormTitleVisit>(viewFormTitlesVisitSpec);
        }

        private RelFormTitleUserSetting GetRelFormTitleUserSetting(ObjectContext objectContext, Guid userSettingUid)
        {
            var relAppTitleSetting = new FetchSpecification<RelFormTitleUserSetting>
            {
                Qualifier = Qualifier.Format("UserSettingUid = {0}", userSettingUid)
            };
            IEntityObjectList<RelFormTitleUserSetting> relAppTitleSettings = objectContext.GetObjects<RelFormTitleUserSetting>(relAppTitleSetting);


            // The user's own row is used only if its Columns XML does not contain
            // profile="practice". Otherwise, or if the user has no row, the first row whose
            // UserSettingUid is Guid.Empty or null is taken, and that result may itself be null.
            if (relAppTitleSettings.Any() && !relAppTitleSettings.First().Columns.Contains("profile=\"practice\""))
                return relAppTitleSettings.First();
            else
            {
                relAppTitleSetting.Qualifier = Qualifier.Format("UserSettingUid = {0} or UserSettingUid = {1}", Guid.Empty, null);
                relAppTitleSettings = objectContext.GetObjects<RelFormTitleUserSetting>(relAppTitleSetting);

                return relAppTitleSettings.FirstOrDefault();
            }
        }

        private string GetPrefix(ObjectContext objectContext, string prefixTemplate, ViewFormTitleVisit viewFormTitle, Visit visit)
        {
            // The exact template "FNC" is returned as the literal "FND" without any placeholder
            // substitution.
            if (prefixTemplate == "FNC")
            {
                return "FND";
            }

            if (prefixTemplate == null)
            {
                return string.Empty;
            }

            // Each bracketed name is matched non-greedily and replaced. For example, "[VisitDate]
            // [Gender]" becomes the two values separated by a space, and unknown names become
            // empty text.
            return Regex.Replace(prefixTemplate, @"\[(.*?)\]", (Match m) => FormatColumn(objectContext, viewFormTitle, visit, m.Groups[1].Value));
        }

        private string FormatColumn(ObjectContext objectContext, ViewFormTitleVisit viewFormTitleVisit, Visit visit, string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;

            // Age is taken from the patient's person record rather than from the view row.
            if (name == "Age")
                return visit.Patient.Person.Age;

            return GetData(viewFormTitleVisit, name);
        }

        private string GetData(ViewFormTitleVisit viewFormTitleVisit, string name)
        {
            // A name is read only if the view's map defines it and its value is not DB null.
            // Anything else yields "", which GetCaption then skips.
            if (viewFormTitleVisit != null && new ViewFormTitleVisitMap().Contains(name) && !viewFormTitleVisit.IsDBNullValue(name))
            {
                return viewFormTitleVisit.GetProperty(name)?.ToString() ?? "";
            }
            return "";
        }

        private string GetCaption(ObjectContext objectContext, ViewFormTitleVisit viewFormTitleVisit, RelFormTitleUserSetting relFormTitleUserSetting, Visit visit, Guid observationOrderUid, bool displayMetrics)
        {
            // A user setting's Columns XML replaces the default entirely. XDocument.Parse throws
            // on malformed XML, and the exception is not caught here.
            string columnValue = relFormTitleUserSetting?.Columns ?? columnValueDefault;
            XDocument config = XDocument.Parse(columnValue);

            // Descendants finds column elements at any depth, whichever profile element holds
            // them.
            var profiles = config.Descendants("column");

            if (!(profiles.Any()))
                return "";
            
            string name, prefix, data;
            string ret = "";
            foreach (var xtraColumn in profiles)
            {
                data = null;
                name = xtraColumn.Attribute("name")?.Value ?? "";
                prefix = xtraColumn.Attribute("prefix")?.Value;

                if (_visitVitalsKey.ContainsKey(name ?? ""))
                {
                    if (_visitVitalsKey.TryGetValue(name ?? "", out Guid observationItemUid))
                    {
                        FetchSpecification<ObservationValue> observationValueSpec =
                            new FetchSpecification<ObservationValue>
                            {
                                Qualifier = Qualifier.Format("ObservationOrderUid = {0} and ObservationItemUid = {1}", observationOrderUid, observationItemUid)
                            };
                        // With no matching value, data stays null and the column is skipped.
                        ObservationValue ob = objectContext.GetObject<ObservationValue>(observationValueSpec);

                        if (ob != null)
                        {
                            data = global::FrameworkBO.Util.Observation.ObservationFormatter.FormatValue(ob, displayMetrics);
                            // This is a substring test on the literal. For these names only the
                            // first space-separated token is kept, so a formatted value such as
                            // "72 bpm" becomes "72".
                            if (!string.IsNullOrEmpty(data) && "Bmi HeartRate BloodPressure".Contains(name))
                            {
                                data = data.Split(' ')[0];
                            }
                            // A "refused" height or weight, and any value of "0", are dropped so
                            // that no empty vital appears.
                            if ((data ?? "").ToLower().Equals("refused") && "height weight".Contains(name.ToLower()))
                            {
                                data = null;
                            }

                            if (data == "0")
                            {
                                data = null;
                            }

                        }

                    }
                }
                else
                {
                    // Non-vital names go through FormatColumn, so "Age" and view columns behave
                    // here as they do in the prefix.
                    data = this.FormatColumn(objectContext, viewFormTitleVisit, visit, name);
                }

                if (!string.IsNullOrEmpty(data))
                {
                    // Example: FullName "A", an empty ExternalID and MedicalRecordNumber "7" with
                    // prefix "/" give "A/7". The first value never gets its prefix, and a missing
                    // prefix attribute adds nothing.
                    ret += (!string.IsNullOrEmpty(ret) ? prefix : "") + data;
                }
            }
            return ret;
        }
    }
}
