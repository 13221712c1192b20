/*
 * Reads, deletes, creates and edits a patient's vital-sign observations on top of an
 * ObjectContext. Reads come from the patient vitals service. That grid is cut to a number of visit
 * columns, and each row's observation item is sent to the DST service, whose result becomes the
 * goals. A delete either removes an observation order outright or flags it deleted and logs that
 * against its visit, then saves the context. An update either builds a new order with one value
 * per submitted observation or edits values under an existing order; it never calls SaveChanges,
 * so the caller owning the ObjectContext must persist.
 */
using AppService.Core.Models.FND.FndPatientCarePlan;
using AppService.Core.Models.FND.FndPatientVitals;
using AppService.Core.Models.FND.PatientVitals;
using AppService.Core.Models.Patients.Results;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using FluentValidation;
using cyviRix.Framework.Types;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Patients;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    public class FndPatientVitalsService : IFndPatientVitalsService
    {
        /// <summary>
        /// The three collaborators are set only in the constructor and are the class's only state.
        /// </summary>
        IDSTService _dstService;
        IPatientVitalsService _patientVitalsService;
        IFndVisitCommentService _visitCommentService;

        public FndPatientVitalsService(IDSTService dstService,
                                IPatientVitalsService patientVitalsService,
                                IFndVisitCommentService visitCommentService)
        {
            _dstService = dstService;
            _patientVitalsService = patientVitalsService;
            _visitCommentService = visitCommentService;
        }

        public CommandResult<FndPatientVitalsDto> GetPatientVitals(ObjectContext oc, int maxVisits, List<Guid> restrictedVisitUids, Guid patientId, Guid? observationDefaultSettingId, Guid? visitId, Guid? visitTimespanId)
        {
            var returnResult = new FndPatientVitalsDto();
            // A null id and Guid.Empty both count as no default setting; the flag is passed
            // alongside the id.
            var hasObservationDefaultSetting = observationDefaultSettingId.HasValue && observationDefaultSettingId != Guid.Empty;
            var vitals = _patientVitalsService.GetRecentComprehensiveVitals(oc,
                                                                    patientId,
                                                                    hasObservationDefaultSetting,
                                                                    observationDefaultSettingId,
                                                                    visitId,
                                                                    restrictedVisitUids,
                                                                    visitTimespanId);

            // Vitals is assigned before trimming, but it is the same object, so trimming below
            // also changes returnResult.Vitals.
            returnResult.Vitals = vitals;

            // Trimming runs only when maxVisits is between 1 and the column count, since GetRange
            // would throw past the end. With 5 columns and maxVisits 3, each row keeps its first 3
            // columns and observations. With 0, or a value above 5, nothing is trimmed.
            if (vitals != null && maxVisits > 0 && maxVisits <= vitals.Columns.Count())
            {
                // Trim columns
                vitals.Columns = vitals.Columns.ToList().GetRange(0, maxVisits);

                // Trim observations to match the trimmed columns
                foreach (var row in returnResult.Vitals.Rows)
                {
                    // Each row must hold at least maxVisits observations, or GetRange throws;
                    // columns and observations stay aligned by index.
                    row.Observations = row.Observations.ToList().GetRange(0, maxVisits);
                }
            }

            // If there are no vitals, there are no observations to add goals to, so do not send goals
            if (vitals != null
                && vitals.Rows.Any())
            {
                // One goal request per row, keyed by the row's observation item with an empty
                // PatientGoalHistoryUid. Rows sharing an item give repeated entries.
                List<FndObservationGoalDto> observationGoalsNameList = new List<FndObservationGoalDto>();

                foreach (var row in vitals.Rows)
                {
                    FndObservationGoalDto fndObservationGoalDto = new FndObservationGoalDto()
                    {
                        PatientGoalHistoryUid = Guid.Empty,
                        ObservationItemUid = row.ObservationItemId
                    };
                    observationGoalsNameList.Add(fndObservationGoalDto);
                }
                // When vitals are null or have no rows, Goals is never assigned.
                returnResult.Goals = _dstService.PopulateFndObservationGoalDto(oc, patientId, null, restrictedVisitUids, observationGoalsNameList);
            }

            return returnResult;
        }

        /// <summary>
        /// Returns Success(false) without saving when dto is null or the order is missing, deleted,
        /// detached or already flagged by IsDelete.
        /// </summary>
        public CommandResult<bool> DeletePatientVitals(ObjectContext oc, DeleteVitalsDto dto)
        {
            var isDeleteSuccessful = false;

            if (dto != null)
            {
                var observationOrder = oc.GetObject<ObservationOrder>(dto.ObservationOrderId);
                if (observationOrder != null && !observationOrder.IsDeleted && !observationOrder.IsDetached && !observationOrder.IsDelete)
                {
                    Visit visit = null;
                    // The visit is loaded only when a visit id is supplied; it decides the
                    // visit-based hard delete and the deletion log entry.
                    if (dto.VisitId != null)
                    {
                        visit = oc.GetObject<Visit>(dto.VisitId.Value);
                    }

                    // Both times are NeoDate values in local time; an order counts as just created
                    // only when they compare equal and no visit was given.
                    var currentTime = new NeoDate(DateTime.Now);
                    var createdTime = new NeoDate(observationOrder.CreatedDateTime.ToLocalTime());
                    var forceDelete = false;
                    // An order still in the Added row state has never been saved, so it is removed
                    // outright.
                    if (observationOrder.Row.RowState == System.Data.DataRowState.Added)
                    {
                        forceDelete = true;
                    }
                    else
                    {
                        if ((createdTime == currentTime) &&
                            (dto.VisitId == null))
                        {
                            forceDelete = true;
                        }
                        else
                        {
                            if (visit != null)
                            {
                                // An order on an open visit it belongs to is also removed
                                // outright; a completed visit keeps a flagged record instead.
                                if (!visit.IsCompleted && observationOrder.VisitUid == visit.VisitUid)
                                {
                                    forceDelete = true;
                                }
                            }
                        }
                    }
                    if (forceDelete)
                    {
                        observationOrder.Delete();
                        observationOrder = null;
                    }
                    else
                    {
                        // Soft delete: the order stays but is flagged. The user is loaded to pass
                        // its login to VisitItemDelete.
                        observationOrder.IsDelete = true;
                        var userPrm = oc.GetObject<UserPRM>(dto.UserId);

                        if (visit != null)
                        {
                            visit.VisitItemDelete(observationOrder, userPrm.Login, dto.UserId, true);
                        }

                        observationOrder.UpdateCompleted(null);

                        // Only the first linked observation value gets UpdateCompleted; any others
                        // are left as they are.
                        if (observationOrder.ObservationValueObservationOrder.Count > 0)
                        {
                            observationOrder.ObservationValueObservationOrder[0].UpdateCompleted(null);
                        }

                    }

                    // Success is set by both the hard and the soft delete path.
                    isDeleteSuccessful = true;
                }

                if (isDeleteSuccessful)
                {
                    // Changes are saved only after a delete path ran, so a rejected request leaves
                    // the context unsaved.
                    oc.SaveChanges(true);
                }
            }

            return CommandResult.Success(isDeleteSuccessful);
        }

        /// <summary>
        /// Returns the dto as given; with no ObservationOrderId a new order is built, otherwise
        /// values under that order are added, edited or deleted.
        /// </summary>
        public CommandResult<UpdateVitalsDto> UpdatePatientVitals(ObjectContext oc, UpdateVitalsDto dto)
        {
            Visit visit = null;
            var listObservationItemFactory = new ListObservationItemFactory(oc);
            var observationOrderFactory = new ObservationOrderFactory(oc);
            var observationValueFactory = new ObservationValueFactory(oc);

            // The visit is looked up whenever VisitId is not Guid.Empty; a missing visit just
            // skips linking values to it.
            if (dto.VisitId != Guid.Empty)
            {
                var visitFactory = new VisitFactory(oc);
                visit = visitFactory.FindObject(dto.VisitId);
            }


            if (dto.ObservationOrderId == null || dto.ObservationOrderId == Guid.Empty)
            {
                var observationOrder = observationOrderFactory.CreateObject();
                observationOrder.PatientUid = dto.PatientId;
                observationOrder.VisitUid = dto.VisitId.AsNonNullable();
                observationOrder.CreatedBy = dto.UserId;

                // Without a visit, the order's three dates take the first observation's column
                // date with the time cut to midnight; otherwise the current time. First() throws
                // if Observations is empty.
                if (!dto.VisitId.HasValue && dto.Observations != null && dto.Observations.First() != null)
                {
                    var observationDateTime = dto.Observations.First().Column.ObservationDateTime.Date;
                    observationOrder.ExtractDateTime = observationDateTime;
                    observationOrder.PerformDateTime = observationDateTime;
                    observationOrder.ResultDateTime = observationDateTime;
                }
                else
                {
                    var currentDateTime = DateTime.Now;
                    observationOrder.ExtractDateTime = currentDateTime;
                    observationOrder.PerformDateTime = currentDateTime;
                    observationOrder.ResultDateTime = currentDateTime;
                }

				// Every submitted observation becomes a new value on the new order, even one with
				// no metrics.
				foreach (var observation in dto.Observations)
                {
                    var observationValue = observationValueFactory.CreateObject();
                    observationValue.EnteredByUid = dto.UserId;
                    observationValue.ObservationOrder = observationOrder;
                    observationValue.VisitUid = dto.VisitId.AsNonNullable();

                    // ObservationItemId must be set here, as .Value is read unconditionally.
                    observationValue.ObservationItemUid = observation.ObservationItemId.Value;

                    if (observation.ObservationItemId.HasValue)
                    {
                        // The value's name is copied from the list item when one is found.
                        var observationItem = listObservationItemFactory.FindObject(observation.ObservationItemId);
                        if (observationItem != null)
                        {
                            observationValue.Name = observationItem.Name;
                        }
                    }

                    // Metric values are converted to decimal only when present; absent ones leave
                    // the new value's fields at their defaults.
                    if (observation.MetricValue1 != null)
                    {
                        observationValue.MetricValue1 = Convert.ToDecimal(observation.MetricValue1.Value);
                    }

                    if (observation.MetricValue2 != null)
                    {
                        observationValue.MetricValue2 = Convert.ToDecimal(observation.MetricValue2.Value);
                    }

                    // Each modifier is copied only when supplied, setting both its id and name.
                    if (observation.Modifier1 != null)
                    {
                        observationValue.Modifier1Uid = observation.Modifier1.ModifierId.AsNonNullable();
                        observationValue.Modifier1Name = observation.Modifier1.Name;
                    }

                    if (observation.Modifier2 != null)
                    {
                        observationValue.Modifier2Uid = observation.Modifier2.ModifierId.AsNonNullable();
                        observationValue.Modifier2Name = observation.Modifier2.Name;
                    }

                    if (observation.Modifier3 != null)
                    {
                        observationValue.Modifier3Uid = observation.Modifier3.ModifierId.AsNonNullable();
                        observationValue.Modifier3Name = observation.Modifier3.Name;
                    }

                    observationValue.IsVitals = true;
                    // Adding the value to the visit's collection links it to that visit when a
                    // visit was found.
                    if (visit != null)
                    {
                        visit.ObservationValueVisit.Add(observationValue);
                    }
                }
            }
            else
            {
                foreach (var observation in dto.Observations)
                {
                    ObservationValue observationValue;
                    // An observation without a value id becomes a new value on the existing order,
                    // found through the order factory.
                    if (observation.ObservationValueId == null)
                    {
                        observationValue = observationValueFactory.CreateObject();
                        observationValue.EnteredByUid = dto.UserId;
                        observationValue.ObservationOrder = observationOrderFactory.FindObject(dto.ObservationOrderId);
                        observationValue.VisitUid = dto.VisitId.AsNonNullable();

                        observationValue.ObservationItemUid = observation.ObservationItemId.Value;
                    }
                    else
                    {
                        observationValue = observationValueFactory.FindObject(observation.ObservationValueId);
                    }
                    // A value id that matches no record leaves observationValue null, and that
                    // observation is skipped.
                    if (observationValue != null)
                    {
                        if (observation.MetricValue1 != null)
                        {
                            observationValue.MetricValue1 = Convert.ToDecimal(observation.MetricValue1.Value);
                        }
                        else
                        {
                            // A missing metric clears the stored value through the
                            // MetricValue1Null property.
                            observationValue.MetricValue1Null = null;
                        }

                        if (observation.MetricValue2 != null)
                        {
                            observationValue.MetricValue2 = Convert.ToDecimal(observation.MetricValue2.Value);
                        }
                        else
                        {
                            observationValue.MetricValue2Null = null;
                        }

                        // A value left with no metrics and no Modifier2 name is deleted, and its
                        // modifiers are not copied. With both metrics null and Modifier2 named, it
                        // is kept and updated.
                        if (observation.MetricValue1 == null &&
                            observation.MetricValue2 == null &&
                            string.IsNullOrEmpty(observation.Modifier2?.Name))
                        {
                            observationValue.Delete();
                            continue;
                        }

                        if (observation.Modifier1 != null)
                        {
                            observationValue.Modifier1Uid = observation.Modifier1.ModifierId.AsNonNullable();
                            observationValue.Modifier1Name = observation.Modifier1.Name;
                        }

                        if (observation.Modifier2 != null)
                        {
                            observationValue.Modifier2Uid = observation.Modifier2.ModifierId.AsNonNullable();
                            observationValue.Modifier2Name = observation.Modifier2.Name;
                        }

                        if (observation.Modifier3 != null)
                        {
                            observationValue.Modifier3Uid = observation.Modifier3.ModifierId.AsNonNullable();
                            observationValue.Modifier3Name = observation.Modifier3.Name;
                        }

                        observationValue.IsVitals = true;
                        // UpdateCompleted is called only for values in this edit branch; values
                        // built for a new order do not get it.
                        observationValue.UpdateCompleted();
                    }
                }
            }
            return CommandResult.Success(dto);
        }

        public CommandResult<LatestVitalsDto> GetLatestVitals(ObjectContext oc, Guid patientId, Guid? observationDefaultSettingId, DateTime? visitDate)
        {
            // Passes the arguments straight through and returns the patient vitals service's
            // result unchanged.
            var latestVitals = this._patientVitalsService.GetLatestVitals(oc, patientId, observationDefaultSettingId, visitDate);

            return latestVitals;
        }
    }
}
