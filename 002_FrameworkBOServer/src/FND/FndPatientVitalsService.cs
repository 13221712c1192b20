/*
 * Reads and edits a patient's vital signs by combining a patient vitals service, a DST service and
 * direct work on observation orders and values in the given ObjectContext. GetPatientVitals
 * fetches the vitals grid and trims it to a visit count. It then asks the DST service for goals,
 * one per grid row. GetLatestVitals passes straight through to the vitals service.
 * DeletePatientVitals either hard-deletes an observation order or flags it as deleted, then saves.
 * UpdatePatientVitals either builds a new order with its values or edits the values under an
 * existing order, and does not call SaveChanges itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core;
using AppService.Core.Models.FND.FndPatientCarePlan;
using AppService.Core.Models.FND.FndPatientVitals;
using AppService.Core.Models.FND.PatientVitals;
using AppService.Core.Models.Patients.Results;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.Patients;
using cyviRix.Framework.Types;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;

namespace FrameworkBO.Server.FND;

/// <summary>
/// Service class for managing patient vitals related operations.
/// </summary>
public class FndPatientVitalsService : IFndPatientVitalsService
{
    /// <summary>
    /// _dstService supplies observation goals in GetPatientVitals, and _patientVitalsService
    /// supplies the vitals grid and the latest vitals.
    /// </summary>
    private IDSTService _dstService;
    private IPatientVitalsService _patientVitalsService;
    private IFndVisitCommentService _visitCommentService;

    /// <summary>
    /// Constructor for FndPatientVitalsService.
    /// </summary>
    public FndPatientVitalsService(IDSTService dstService, IPatientVitalsService patientVitalsService,
        IFndVisitCommentService visitCommentService)
    {
        _dstService = dstService;
        _patientVitalsService = patientVitalsService;
        _visitCommentService = visitCommentService;
    }

    /// <summary>
    /// Get a list of vital signs for a patient.
    /// </summary>
    /// <param name="maxVisits">Maximum number of visits to retrieve.</param>
    /// <param name="patientId">The ID of the patient.</param>
    /// <param name="restrictedVisitUids">List of restricted visit UIDs.</param>
    /// <param name="observationDefaultSettingId">The ID of the observation default setting.</param>
    /// <param name="visitId">The visit ID.</param>
    /// <returns>A command result containing the list of patient vitals.</returns>
    public CommandResult<FndPatientVitalsDto> GetPatientVitals(ObjectContext oc, int maxVisits,
        List<Guid> restrictedVisitUids, Guid patientId, Guid? observationDefaultSettingId,
        Guid? visitId, Guid? visitTimespanId)
    {
        var results = new FndPatientVitalsDto();
        // Hidden vitals are requested only when a real setting id is given; a null id or
        // Guid.Empty gives false.
        var includeHidden = observationDefaultSettingId is not null && observationDefaultSettingId != Guid.Empty;
        var vitals = _patientVitalsService.GetRecentComprehensiveVitals(
            oc,
            patientId,
            includeHidden,
            observationDefaultSettingId,
            visitId,
            restrictedVisitUids,
            visitTimespanId
        );

        results.Vitals = vitals;

        // The trim runs only when maxVisits is between 1 and the column count, because GetRange(0,
        // maxVisits) throws past the end. A larger maxVisits, zero or a negative value leaves the
        // grid whole. Example: with 5 columns and maxVisits 3, the first 3 columns are kept.
        if (vitals is not null && maxVisits > 0 && maxVisits <= vitals.Columns.Count())
        {
            results.Vitals.Columns = vitals.Columns.ToList().GetRange(0, maxVisits);
            foreach (var row in results.Vitals.Rows)
            {
                // Each row is cut to the same first maxVisits observations so it stays aligned
                // with the trimmed columns. This assumes each row holds at least as many
                // observations as maxVisits.
                row.Observations = row.Observations.ToList().GetRange(0, maxVisits);
            }
        }

        // Goals are requested only when the grid has rows; otherwise Goals keeps its default from
        // the new DTO.
        if (vitals is not null && vitals.Rows.Any())
        {
            var observationGoals = new List<FndObservationGoalDto>();
            foreach (var row in vitals.Rows)
            {
                // One goal stub per row, keyed by the row's observation item with an empty history
                // uid. Two rows for the same item give two stubs.
                var observationGoal = new FndObservationGoalDto
                {
                    PatientGoalHistoryUid = Guid.Empty,
                    ObservationItemUid = row.ObservationItemId,
                };
                observationGoals.Add(observationGoal);
            }

            results.Goals = _dstService.PopulateFndObservationGoalDto(
                oc, patientId, null, restrictedVisitUids, observationGoals);
        }


        return results;
    }

    /// <summary>
    /// Deletes a patient's vitals.
    /// </summary>
    /// <param name="oc">ObjectContext to be used for the transaction.</param>
    /// <param name="dto">Contains the information needed to delete the vitals.</param>
    /// <returns>Returns whether the deletion was successful.</returns>
    public CommandResult<bool> DeletePatientVitals(ObjectContext oc, DeleteVitalsDto dto)
    {
        var isSavedOrDeleted = false;

        // A null dto changes nothing and returns Success(false).
        if (dto is not null)
        {
            var observationOrder = oc.GetObject<ObservationOrder>(dto.ObservationOrderId);
            // Only a live order is handled: it must exist and be neither deleted, detached nor
            // already flagged IsDelete. Any other order leaves isSavedOrDeleted false, and nothing
            // is saved.
            if (observationOrder is not null && !observationOrder.IsDeleted &&
                !observationOrder.IsDetached && !observationOrder.IsDelete)
            {
                Visit visit = null;
                // The visit is loaded only when the caller names one; without it the soft-delete
                // path skips the visit record.
                if (dto.VisitId != null)
                {
                    visit = oc.GetObject<Visit>((Guid)dto.VisitId);
                }

                var curDate = new NeoDate(DateTime.Now);
                // The creation time is converted to local time so it is compared with DateTime.Now
                // on the same clock.
                var dteVitalEntered = new NeoDate(observationOrder.CreatedDateTime.ToLocalTime());
                var forceDelete = false;
                // A hard delete is chosen in three cases. The first is an order whose row is still
                // in the Added state. The second is an order entered today when no visit is given.
                // The third is an order on the given visit while that visit is not completed.
                // Example: an order from an earlier day on a completed visit falls through to the
                // soft delete.
                if (observationOrder.Row.RowState == System.Data.DataRowState.Added)
                {
                    forceDelete = true;
                }
                else if (dteVitalEntered == curDate && dto.VisitId == null)
                {
                    forceDelete = true;
                }
                else if (visit is not null && !visit.IsCompleted &&
                         observationOrder.VisitUid == visit.VisitUid)
                {
                    forceDelete = true;
                }

                if (forceDelete)
                {
                    observationOrder.Delete();
                    // The observation order is deleted, so set it to null to avoid accidentally modifying it
                    observationOrder = null;
                }
                else
                {
                    // A soft delete keeps the order but flags it. When a visit was loaded, the
                    // deletion is also recorded on that visit with the user's login and id.
                    observationOrder.IsDelete = true;
                    var userPRM = oc.GetObject<UserPRM>(dto.UserId);
                    if (visit is not null)
                    {
                        visit.VisitItemDelete(observationOrder, userPRM.Login, dto.UserId);
                    }

                    observationOrder.UpdateCompleted();
                    // Only the first linked observation value is marked updated.
                    if (observationOrder.ObservationValueObservationOrder.Count > 0)
                    {
                        observationOrder.ObservationValueObservationOrder[0].UpdateCompleted();
                    }
                }

                // The result is true for both the hard and the soft delete.
                isSavedOrDeleted = true;
            }

            if (isSavedOrDeleted)
            {
                // Changes are saved only after one of the delete paths ran.
                oc.SaveChanges(true);
            }
        }

        return CommandResult.Success(isSavedOrDeleted);
    }

    ///<inheritdoc />
    public CommandResult<UpdateVitalsDto> UpdatePatientVitals(ObjectContext oc, UpdateVitalsDto dto)
    {
        Visit currentVisit = null;
        ListObservationItemFactory observationItemFactory = new(oc);
        ObservationOrderFactory observationOrderFactory = new(oc);
        ObservationValueFactory observationValueFactory = new(oc);

        if (dto.VisitId != Guid.Empty)
        {
            VisitFactory visitFactory = new(oc);
            currentVisit = visitFactory.FindObject(dto.VisitId);
        }

        // A null or empty order id means new vitals: a new order is created with a new value for
        // each observation. Any other id edits values under that existing order.
        if (dto.ObservationOrderId == Guid.Empty || dto.ObservationOrderId == null)
        {
            var newOrder = observationOrderFactory.CreateObject();
            newOrder.PatientUid = dto.PatientId;
            newOrder.VisitUid = dto.VisitId.AsNonNullable();
            newOrder.CreatedBy = dto.UserId;

            // Set the observation order datetimes based on the observation date on the vital being added
            if (dto.VisitId == null && dto.Observations is not null && dto.Observations.First() is not null)
            {
                var observationDate = dto.Observations.First().Column.ObservationDateTime;
                var justTheDate = observationDate.Date;
                newOrder.ExtractDateTime = justTheDate;
                newOrder.PerformDateTime = justTheDate;
                newOrder.ResultDateTime = justTheDate;
            }
            else
            {
                // Otherwise, default to the current date and time
                var currentDateTime = DateTime.Now;
                newOrder.ExtractDateTime = currentDateTime;
                newOrder.PerformDateTime = currentDateTime;
                newOrder.ResultDateTime = currentDateTime;
            }

            foreach (var observation in dto.Observations)
            {
                var newObs = observationValueFactory.CreateObject();
                newObs.EnteredByUid = dto.UserId;
                newObs.ObservationOrder = newOrder;
                newObs.VisitUid = dto.VisitId.AsNonNullable();
                // The item id is cast before any null check, so each observation must carry an
                // ObservationItemId.
                newObs.ObservationItemUid = (Guid)observation.ObservationItemId!;
                // The value's name is copied from the observation list item when that item is
                // found.
                if (observation.ObservationItemId is not null)
                {
                    var observationItem =
                        observationItemFactory.FindObject((Guid)observation.ObservationItemId!);
                    if (observationItem is not null)
                    {
                        newObs.Name = observationItem.Name;
                    }
                }

                // On new values only the metrics that are supplied are written; absent ones are
                // left unset.
                if (observation.MetricValue1.HasValue)
                {
                    newObs.MetricValue1 = Convert.ToDecimal(observation.MetricValue1.Value);
                }

                if (observation.MetricValue2.HasValue)
                {
                    newObs.MetricValue2 = Convert.ToDecimal(observation.MetricValue2.Value);
                }

                if (observation.Modifier1 is not null)
                {
                    newObs.Modifier1Uid = observation.Modifier1.ModifierId.AsNonNullable();
                    newObs.Modifier1Name = observation.Modifier1.Name;
                }

                if (observation.Modifier2 is not null)
                {
                    newObs.Modifier2Uid = observation.Modifier2.ModifierId.AsNonNullable();
                    newObs.Modifier2Name = observation.Modifier2.Name;
                }

                if (observation.Modifier3 is not null)
                {
                    newObs.Modifier3Uid = observation.Modifier3.ModifierId.AsNonNullable();
                    newObs.Modifier3Name = observation.Modifier3.Name;
                }

                // A non-empty StringValue is written to both string fields; a null or empty one
                // leaves both unset.
                if (!string.IsNullOrEmpty(observation.StringValue))
                {
                    newObs.StringValue = observation.StringValue;
                    newObs.ObservationValue = observation.StringValue; //Deprecated but we still save it
                }

                newObs.IsVitals = true;

                // The new value is added to the visit's collection only when the visit was found.
                if (currentVisit is not null)
                {
                    currentVisit.ObservationValueVisit.Add(newObs);
                }
            }
        }
        else
        {
            foreach (var observation in dto.Observations)
            {
                ObservationValue observationValue;
                // Without a value id, a new value is created under the existing order. With an id,
                // the stored value is looked up, and if it is not found the observation is
                // skipped.
                if (observation.ObservationValueId is null)
                {
                    observationValue = observationValueFactory.CreateObject();
                    observationValue.EnteredByUid = dto.UserId;
                    observationValue.ObservationOrder = observationOrderFactory.FindObject(dto.ObservationOrderId);
                    observationValue.VisitUid = dto.VisitId.AsNonNullable();
                    observationValue.ObservationItemUid = (Guid)observation.ObservationItemId!;
                }
                else
                {
                    observationValue = observationValueFactory.FindObject(observation.ObservationValueId);
                }

                if (observationValue is not null)
                {
                    if (observation.ObservationItemId is not null)
                    {
                        var observationItem =
                            observationItemFactory.FindObject((Guid)observation.ObservationItemId!);
                        if (observationItem is not null)
                        {
                            observationValue.Name = observationItem.Name;
                        }
                    }

                    if (observation.MetricValue1.HasValue)
                    {
                        observationValue.MetricValue1 = Convert.ToDecimal(observation.MetricValue1.Value);
                    }
                    else
                    {
                        // Unlike the create path, a missing metric here clears the stored metric
                        // through its Null property.
                        observationValue.MetricValue1Null = null;
                    }

                    if (observation.MetricValue2.HasValue)
                    {
                        observationValue.MetricValue2 = Convert.ToDecimal(observation.MetricValue2.Value);
                    }
                    else
                    {
                        observationValue.MetricValue2Null = null;
                    }

                    // An observation with no metrics, no string value and no Modifier2 name is treated as removed,
                    // and its value is deleted. This check runs after the metric fields are set
                    // and before the modifiers, so a deleted value never gets modifier updates.
                    if (observation.MetricValue1 is null &&
                        observation.MetricValue2 is null &&
                        string.IsNullOrEmpty(observation.StringValue) &&
                        string.IsNullOrEmpty(observation.Modifier2?.Name))
                    {
                        // The continue also skips setting IsVitals and calling UpdateCompleted. A
                        // value just created above with nothing in it is deleted at once.
                        observationValue.Delete();
                        continue;
                    }

                    if (observation.Modifier1 is not null)
                    {
                        observationValue.Modifier1Uid = observation.Modifier1.ModifierId.AsNonNullable();
                        observationValue.Modifier1Name = observation.Modifier1.Name;
                    }

                    if (observation.Modifier2 is not null)
                    {
                        observationValue.Modifier2Uid = observation.Modifier2.ModifierId.AsNonNullable();
                        observationValue.Modifier2Name = observation.Modifier2.Name;
                    }

                    if (observation.Modifier3 is not null)
                    {
                        observationValue.Modifier3Uid = observation.Modifier3.ModifierId.AsNonNullable();
                        observationValue.Modifier3Name = observation.Modifier3.Name;
                    }

                    // A null or empty StringValue leaves any string already stored in place; only
                    // the metrics are cleared when absent.
                    if (!string.IsNullOrEmpty(observation.StringValue))
                    {
                        observationValue.StringValue = observation.StringValue;
                        observationValue.ObservationValue = observation.StringValue; //Deprecated but we still save it
                    }

                    observationValue.IsVitals = true;
                    // Each edited value is marked updated here; values created in the new-order
                    // branch do not get this call.
                    observationValue.UpdateCompleted();
                }
            }
        }

        // The input dto is returned as given; ids of the created order and values are not written
        // back into it.
        return CommandResult.Success<UpdateVitalsDto>(dto);
    }

    ///<inheritdoc/>
    public CommandResult<LatestVitalsDto> GetLatestVitals(
        ObjectContext oc,
        Guid patientId,
        Guid? observationDefaultSettingId,
        DateTime? visitDate
        )
    {
        // The vitals service result is returned unchanged.
        var latestVitals = _patientVitalsService.GetLatestVitals(
            oc, patientId, observationDefaultSettingId, visitDate);

        return latestVitals;
    }
}
