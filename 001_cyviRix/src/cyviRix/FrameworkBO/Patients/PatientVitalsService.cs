/*
 * Builds vitals flowsheet and latest-vitals DTOs for a patient from observation data loaded
 * through named queries. The public methods work out which observation items apply from an
 * optional default setting, custom settings or an explicit uid list. They then run one or more
 * FetchEntityList calls on the shared ObjectContext and hand what they read back to
 * PatientVitalsMapper. GetAllLocalObjects reads every ObservationOrder and ObservationValue held
 * by oc, so rows from every fetch on that context are included in the mapping. The macro entry
 * point can also trim the result to its first visits.
 */
using AppService.Core.Models.FND.FndPatientVitals;
using AppService.Core.Models.Patients.Results;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.Patients;
using cyviRix.FrameworkBO.Patients.Mappers;
using cyviRix.Framework.Util;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Patients
{
    public class PatientVitalsService : IPatientVitalsService
    {
        /// <summary>
        /// Runs the same pipeline as the macro variant, but it picks the items from the settings
        /// and can narrow the date range with a timespan.
        /// </summary>
        public ComprehensivePatientVitalsDto GetRecentComprehensiveVitals(
                                                    ObjectContext oc,
                                                    Guid patientId,
                                                    bool includeCustom,
                                                    Guid? observationDefaultSettingId,
                                                    Guid? visitId,
                                                    List<Guid> restrictedVisitUids,
                                                    Guid? visitTimespanUid)
        {
            var (observationDefaultSetting, observationItems) = GetObservationSettings(oc, includeCustom, observationDefaultSettingId);

            var visitFactory = new VisitFactory(oc);
            Visit visit = null;
            // The item uid list becomes the ';'-joined @ListItemObservationUid parameter in the
            // Impl method.
            var itemsUids = observationItems.Select(e => e.ObservationItemUid).ToList();

            if (visitId != null)
            {
                visit = visitFactory.FindObject(visitId);
            }

            // These defaults span the widest range and are passed as strings; a timespan below
            // replaces both, and a visit in the Impl method replaces the end.
            var startDate = "01/01/1753";
            var endDate = "12/31/9999";

            if (visitTimespanUid != null)
            {
                ListTimespanFactory timespanFactory = new ListTimespanFactory(oc);
                ListTimespan timespan = timespanFactory.FindObject(visitTimespanUid);

                // The timespan's range is stored as XML in DataXml; TimespanCalculator works out
                // the start and end dates from it.
                TimespanCalculator timespanCalc = new TimespanCalculator(timespan.DataXml);

                startDate = timespanCalc.StartDate.ToString();
                endDate = timespanCalc.EndDate.ToString();
            }

            ComprehensivePatientVitalsDto result = GetRecentComprehensiveVitalsImpl(
                oc, patientId, observationDefaultSetting, visitId, visit, restrictedVisitUids, itemsUids,
                observationItems, startDate, endDate);

            return result;
        }

        /// <summary>
        /// Wraps the macro vitals in FndPatientVitalsDto and returns it through an implicit
        /// conversion to CommandResult.
        /// </summary>
        public CommandResult<FndPatientVitalsDto> GetPatientVitalsForMacro(
                                                  Neo.Core.ObjectContext oc,
                                                  int maxVisits,
                                                  List<Guid> restrictedVisitUids,
                                                  List<Guid> customObservationItemUids,
                                                  Guid patientId,
                                                  Guid? observationDefaultSettingId,
                                                  Guid? visitId)
        {
            var vitals = new FndPatientVitalsDto();            
            ComprehensivePatientVitalsDto patientVitals = GetRecentComprehensiveVitalsForMacro(
                                                            oc,
                                                            patientId,
                                                            observationDefaultSettingId,
                                                            visitId,
                                                            restrictedVisitUids,
                                                            customObservationItemUids);
            // vitals.Vitals refers to the same object as patientVitals, so the trimming below
            // changes that object in place.
            vitals.Vitals = patientVitals;

            // Trims only when 0 < maxVisits <= column count. For example, with 5 columns and
            // maxVisits 3, columns 0 to 2 are kept and each row keeps its first 3 observations. A
            // maxVisits of 0, a negative value or one above the column count leaves everything as
            // it is.
            if(patientVitals != null && maxVisits > 0 && maxVisits <= patientVitals.Columns.Count())
            {
                vitals.Vitals.Columns = patientVitals.Columns.ToList().GetRange(0, maxVisits);
                foreach (var row in vitals.Vitals.Rows)
                    row.Observations = row.Observations.ToList().GetRange(0, maxVisits);
            }


            return vitals;
        }

        /// <summary>
        /// Unlike GetRecentComprehensiveVitals, this uses no custom settings and no timespan: the
        /// items are exactly observationItemUids, and the dates keep the widest defaults unless a
        /// visit sets the end.
        /// </summary>
        public ComprehensivePatientVitalsDto GetRecentComprehensiveVitalsForMacro(
                                                    ObjectContext oc,
                                                    Guid patientId,
                                                    Guid? observationDefaultSettingId,
                                                    Guid? visitId,
                                                    List<Guid> restrictedVisitUids,
                                                    List<Guid> observationItemUids)
        {                     

            var observationDefaultSetting = observationDefaultSettingId != null ? GetObservationDefaultSetting((Guid)observationDefaultSettingId, oc) : null;
            // The custom-settings sequence is empty, so the union in GetObservationItems yields
            // just observationItemUids with duplicates removed.
            var observationItems = GetObservationItems(Enumerable.Empty<ViewObservationCustomSetting>(), observationItemUids, oc);

            var visitFactory = new VisitFactory(oc);
            Visit visit = null;
            if (visitId != null)
            {
                visit = visitFactory.FindObject(visitId);
            }

            var startDate = "01/01/1753";
            var endDate = "12/31/9999";

            ComprehensivePatientVitalsDto result = GetRecentComprehensiveVitalsImpl(
                oc, patientId, observationDefaultSetting, visitId, visit, restrictedVisitUids, observationItemUids, observationItems, startDate, endDate);

            return result;
        }

        /// <summary>
        /// Loads the observation rows into oc with named queries, then maps every order and value
        /// held in the context. The fetches have to complete first because the mapping reads only
        /// what oc contains.
        /// </summary>
        private ComprehensivePatientVitalsDto GetRecentComprehensiveVitalsImpl(
                                                    ObjectContext oc,
                                                    Guid patientId,
                                                    ListObservationDefaultSetting observationDefaultSetting,
                                                    Guid? visitId,
                                                    Visit visit,
                                                    List<Guid> restrictedVisitUids,
                                                    List<Guid> observationItemUids,
                                                    List<ViewObservationItem> observationItems,
                                                    string startDate,
                                                    string endDate)
        {
            // Sets the end date to one day after the visit date, which overrides any timespan end.
            if (visit != null)
            {
                NeoDate visitDateBuffer = visit.VisitDate;
                visitDateBuffer = visitDateBuffer.AddDays(1);
                endDate = visitDateBuffer.ToString();
            }

            // When restricted visits are given, the flow data comes from the query that excludes
            // them. A null or empty list takes the plain query instead.
            if (restrictedVisitUids != null && restrictedVisitUids.Count > 0)
            {
                bool addSingleVisitResults = false;
                var restrictedUids = string.Empty;
                // Builds a ';'-terminated list, for example two uids give "u1;u2;". At the same
                // time it checks whether visitId is one of them.
                for (var i = 0; i < restrictedVisitUids.Count; ++i)
                {
                    restrictedUids += restrictedVisitUids[i].ToString() + ";";
                    if (visitId != null && visitId == restrictedVisitUids[i])
                    {
                        addSingleVisitResults = true;
                    }
                }
                // @VisitUid is null so the load covers the patient's visits, bounded by the dates
                // and @MaxRows of 100.
                oc.FetchEntityList("LoadObservationFlowDataExcludingRestrictedVisits",
                                        "@cacheEnabled", false,
                                        "@ListRestrictedVisitUids", restrictedUids,
                                        "@PatientUid", patientId,
                                        "@VisitUid", null,
                                        "@ListItemObservationUid", string.Join(";", observationItemUids),
                                        "@StartDate", startDate,
                                        "@EndDate", endDate,
                                        "@MaxRows", 100);

                // The visit-only load runs only when visitId is set and is not in the restricted
                // list; when it is in the list, nothing is loaded for that visit alone.
                if (!addSingleVisitResults && visitId != null)
                    oc.FetchEntityList("LoadVisitOnlyObservationFlowData", "@cacheEnabled", false,
                                            "@VisitUid", visitId);
            }
            else
            {
                // Here @ListItemObservationUid is joined with no trailing ';', unlike the
                // restricted-visit list above.
                oc.FetchEntityList("LoadObservationFlowData", "@cacheEnabled", false,
                                        "@PatientUid", patientId, "@VisitUid", null,
                                        "@ListItemObservationUid", string.Join(";", observationItemUids),
                                        "@StartDate", startDate,
                                        "@EndDate", endDate,
                                        "@MaxRows", 100);

                // This extra load runs whenever a visit is given, so that visit's observations are
                // present in oc.
                if (visitId != null)
                    oc.FetchEntityList("LoadVisitOnlyObservationFlowData", "@cacheEnabled", false,
                                            "@VisitUid", visitId);
            }


            // Sorts orders newest first by the date that ObservationFormatter takes from each
            // order.
            var observationOrders = oc.GetAllLocalObjects<ObservationOrder>()
                    .OrderByDescending(e => global::FrameworkBO.Util.Observation.ObservationFormatter.GetDateTime(e))
                    .ToList();

            var observationValues = oc.GetAllLocalObjects<ObservationValue>().ToList();

            // Indexes the VitalMinMax rows in oc by ObservationItemUid; they are present because
            // the item fetches span VitalMinMax.
            var vitalMinMaxIndex = new ObjectIndex<VitalMinMax>(oc, "ObservationItemUid");

            var comprehensiveVitalsDto = PatientVitalsMapper.MapComprehensiveVitalsDto(
                        observationDefaultSetting,
                        observationOrders,
                        observationItems,
                        observationValues,
                        vitalMinMaxIndex);

            return comprehensiveVitalsDto;
        }


        /// <summary>
        /// Always includes custom vitals and uses DateTime bounds instead of strings; no visit or
        /// restricted visits are involved.
        /// </summary>
        public RecentPatientVitalsDto GetRecentPatientVitalsResults(ObjectContext oc, Guid patientId, Guid? observationDefaultSettingId)
        {
            var (observationDefaultSetting, observationItems) = GetObservationSettings(oc, true, observationDefaultSettingId);

            oc.FetchEntityList("LoadObservationFlowData", "@cacheEnabled", false,
                                    "@PatientUid", patientId, "@VisitUid", null,
                                    "@ListItemObservationUid", string.Join(";", observationItems.Select(e => e.ObservationItemUid)),
                                    "@StartDate", new DateTime(1753, 1, 1),
                                    "@EndDate", DateTime.MaxValue,
                                    "@MaxRows", 100);

            var observationOrders = oc.GetAllLocalObjects<ObservationOrder>()
                    .OrderByDescending(e => global::FrameworkBO.Util.Observation.ObservationFormatter.GetDateTime(e))
                    .ToList();

            var observationValues = oc.GetAllLocalObjects<ObservationValue>().ToList();

            var vitalMinMaxIndex = new ObjectIndex<VitalMinMax>(oc, "ObservationItemUid");

            var dto = PatientVitalsMapper.MapRecentPatientVitalsDto(
                        observationDefaultSetting,
                        observationOrders,
                        observationItems,
                        observationValues,
                        vitalMinMaxIndex);

            return dto;
        }

        public LatestVitalsDto GetLatestVitals(ObjectContext oc, Guid patientId, Guid? observationDefaultSettingId, DateTime? visitDate)
        {
            var includeCustom = false;
            if(observationDefaultSettingId != null && observationDefaultSettingId != Guid.Empty)
            {
                includeCustom = true;
            }

            var (observationDefaultSetting, observationItems) = GetObservationSettings(
                                                                oc, 
                                                                includeCustom, 
                                                                observationDefaultSettingId);

            oc.FetchEntityList("LoadLatestVitals", 
                                "@PatientUid", patientId, 
                                "@AsOfDate", visitDate,
                                "@ListItemObservationUid", string.Join(";", observationItems.Select(e => e.ObservationItemUid)));

            // Only ObservationValue rows are read; no orders or VitalMinMax index are built for
            // the latest-vitals mapping.
            var observationValues = oc.GetAllLocalObjects<ObservationValue>().ToList();

            var latestVitalsDto = PatientVitalsMapper.MapLatestVitals(
                                                        observationDefaultSetting,
                                                        observationItems,
                                                        observationValues);

            return latestVitalsDto;
        }

        /// <summary>
        /// Works out the item list. A default setting, if one is found, supplies the custom user
        /// uid; otherwise SystemGuid.StandardCustomVitals is used. That includes an id that matches
        /// no setting.
        /// </summary>
        public (ListObservationDefaultSetting, List<ViewObservationItem>) GetObservationSettings(
            Neo.Core.ObjectContext oc, bool includeCustomVitals, Guid? observationDefaultSettingId)
        {
            ListObservationDefaultSetting observationDefaultSetting = observationDefaultSettingId != null ? GetObservationDefaultSetting((Guid)observationDefaultSettingId, oc) : null;

            var observationCustomUserId = observationDefaultSetting != null ? observationDefaultSetting.ObservationCustomUserUid : SystemGuid.StandardCustomVitals;

            // When includeCustomVitals is false, only the standard items below are fetched, still
            // filtered by the custom user uid.
            var obsCustomSettings = includeCustomVitals ? GetViewObservationCustomSettings(oc, observationCustomUserId) : Enumerable.Empty<ViewObservationCustomSetting>();

            var observationItems = GetViewObservationItems(obsCustomSettings, observationCustomUserId, oc);

            return (observationDefaultSetting, observationItems);
        }

        private List<ViewObservationItem> GetViewObservationItems(
            IEnumerable<ViewObservationCustomSetting> obsCustomSettings,
            Guid observationCustomUserId,
            ObjectContext oc)
        {
            // These seven standard vital items are always requested, whatever the custom settings
            // hold.
            var standardItems = new List<Guid>() {
                SystemGuid.Vital_RR,
                SystemGuid.Vital_MetricWeight,
                SystemGuid.Vital_MetricHeight,
                SystemGuid.Vital_BMI,
                SystemGuid.Vital_MetricBloodPressure1,
                SystemGuid.Vital_MetricTemp,
                SystemGuid.Vital_HR_Value_Sitting
            };

            // Union puts the custom items first in DisplayOrder and drops any standard uid that
            // already appears.
            var obsObsItemIds = obsCustomSettings.Select(e => e.ObservationItemUid).Union(standardItems).ToList();

            var observationCustomItemGeneralQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            // The OR group matches items with no custom user or with this custom user. When the
            // uid is Guid.Empty, only the null condition is added. The group is closed before the
            // IN condition is appended.
            observationCustomItemGeneralQualifier.BeginGroupCondition(Neo.Core.Qualifiers.DynamicQualifier.ConjunctorType.Conjunctor_OR);
            observationCustomItemGeneralQualifier.AppendCondition("ObservationCustomUserUid", null);
            if(observationCustomUserId != Guid.Empty)
                observationCustomItemGeneralQualifier.AppendCondition("ObservationCustomUserUid", observationCustomUserId);
            observationCustomItemGeneralQualifier.EndGroupCondition();
            observationCustomItemGeneralQualifier.AppendInCondition("ObservationItemUid", obsObsItemIds.ToArray());
            
            // The spans load VitalMinMax and its RelHMRuleGender along with the items; the
            // ObjectIndex<VitalMinMax> built later reads these.
            var viewObservationItemFetchSpec = new FetchSpecification<ViewObservationItem>(oc)
            {
                Qualifier = observationCustomItemGeneralQualifier.Qualifer,
                Spans = new[] 
                    {
                       "VitalMinMax",
                       "VitalMinMax.RelHMRuleGender"
                    }
            };

            var observationItems = viewObservationItemFetchSpec.GetObjects(cacheEnabled: false).ToList();
            return observationItems;
        }

        /// <summary>
        /// Unlike GetViewObservationItems, this applies no custom-user filter and adds no standard
        /// items; it filters only by the uid list.
        /// </summary>
        private List<ViewObservationItem> GetObservationItems(
            IEnumerable<ViewObservationCustomSetting> obsCustomSettings,
            List<Guid> observationCustomItemIds,
            ObjectContext oc)
        {
            var obsObsItemIds = obsCustomSettings.Select(e => e.ObservationItemUid).Union(observationCustomItemIds).ToList();

            var observationCustomItemGeneralQualifier = new Neo.Core.Qualifiers.DynamicQualifier();
            observationCustomItemGeneralQualifier.AppendInCondition("ObservationItemUid", obsObsItemIds.ToArray());

            var viewObservationItemFetchSpec = new FetchSpecification<ViewObservationItem>(oc)
            {
                Qualifier = observationCustomItemGeneralQualifier.Qualifer,
                Spans = new[]
                    {
                       "VitalMinMax",
                       "VitalMinMax.RelHMRuleGender"
                    }
            };

            var observationItems = viewObservationItemFetchSpec.GetObjects(cacheEnabled: false).ToList();
            return observationItems;
        }

        /// <summary>
        /// Returns a materialized list of the user's custom settings, sorted by DisplayOrder, which
        /// sets the order of custom items in the union.
        /// </summary>
        private IEnumerable<ViewObservationCustomSetting> GetViewObservationCustomSettings(Neo.Core.ObjectContext oc, Guid observationCustomUserId)
        {            
            return new ViewObservationCustomSettingFactory(oc)
                        .Find("ObservationCustomUserUid = {0}", observationCustomUserId)
                        .OrderBy(e => e.DisplayOrder)
                        .ToList();

        }

        /// <summary>
        /// Takes the first setting whose uid matches; callers treat a null result as having no
        /// setting.
        /// </summary>
        private ListObservationDefaultSetting GetObservationDefaultSetting(Guid observationDefaultSettingId, ObjectContext oc)
        {
            var obsDefaultSetting = new ListObservationDefaultSettingFactory(oc).FindFirst("ObservationDefaultSettingUid = {0}", observationDefaultSettingId);
            return obsDefaultSetting;
        }
    }
}
