/*
 * Builds and records the checklist shown for a visit. Reading takes the checklist items from the
 * JSON configuration linked to the visit's appointment type, finds or creates the per-visit
 * record, and overlays stored ticks by item id. Updating writes the ticks back as a JSON map from
 * item id to checked state. It finds the record by the id that the read step returned, so a read
 * must come first.
 */
using AppService.Core.Models.FND.VisitChecklist;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND
{
    public class VisitChecklistService : IVisitChecklistService
    {
        public CommandResult<VisitChecklistDataDto> GetVisitCheckListData(ObjectContext objectContext, Guid visitId)
        {
            var returnValue = new VisitChecklistDataDto()
            {
                VisitId = visitId
            };
            var visit = objectContext.GetObject<Visit>(visitId);
            if (visit == null)
            {
                return CommandResult.Failure<VisitChecklistDataDto>($"Visit not found");
            }
            // A visit without an appointment queries with Guid.Empty. If no configuration is
            // found, the result carries only VisitId, with no items and no record id.
            var fetchSpec = new FetchSpecification<RelAppointmentTypeProviderChecklist>()
            {
                Qualifier = Qualifier.Format("AppointmentTypeUid = {0}", visit?.Appointment?.AppointmentTypeUid ?? Guid.Empty),
                FetchLimit = 1,
                Spans = new string[] { "ListUIConfiguration" }
            };
            // get UI config details from db
            var UiConfigDetails = objectContext.GetObject<RelAppointmentTypeProviderChecklist>(fetchSpec);
            if (UiConfigDetails != null)
            {
                returnValue.VisitChecklistItems = JsonConvert.DeserializeObject<List<ChecklistItemDto>>(UiConfigDetails.UIConfiguration.Data);

                var fetchSpecification = new FetchSpecification<VisitCheckListData>()
                {
                    Qualifier = Qualifier.Format("VisitUid = {0}", visitId),
                    FetchLimit = 1
                };
                var visitCheckListData = objectContext.GetObject<VisitCheckListData>(fetchSpecification);
                // On the first read for a visit, a record is created in the context under a fresh
                // id so a later update can find it. Data is not set here.
                if (visitCheckListData == null)
                {
                    Guid dataId = Guid.NewGuid();
                    returnValue.VisitChecklistDataId = dataId;
                    visitCheckListData = objectContext.CreateObject<VisitCheckListData>(dataId);
                    visitCheckListData.UIConfiguration = (UiConfigDetails != null) ? UiConfigDetails.UIConfiguration : null;
                    visitCheckListData.VisitUid = visitId;
                }
                else
                {
                    returnValue.VisitChecklistDataId = visitCheckListData.VisitCheckListDataUid;
                    // from existing data, amending the checkbox status
                    var checkListDataItem = JsonConvert.DeserializeObject<Dictionary<Guid, bool>>(visitCheckListData.Data ?? "");
                    // Items with no stored entry keep the checked state from the configuration
                    // JSON. Stored ids that are absent from the configuration are ignored.
                    if (checkListDataItem != null)
                    {
                        foreach (ChecklistItemDto item in returnValue.VisitChecklistItems)
                        {
                            bool check;
                            if (checkListDataItem.TryGetValue(item.Id, out check))
                            {
                                item.IsChecked = check;
                            }
                        }
                    }
                }

            }
            return returnValue;
        }

        public CommandResult<VisitChecklistDataDto> UpdateVisitChecklistData(ObjectContext objectContext, VisitChecklistDataDto updateDto)
        {
            var checkListDataObject = objectContext.GetObject<VisitCheckListData>(updateDto.VisitChecklistDataId);
            if (checkListDataObject == null)
            {
                return CommandResult.Failure<VisitChecklistDataDto>($"Visit Checklist not found");
            }
            //convert to json to store in db
            Dictionary<Guid, bool> returnValue = updateDto.VisitChecklistItems.ToDictionary(x => x.Id, y => y.IsChecked);
            checkListDataObject.Data = JsonConvert.SerializeObject(returnValue);
            // VisitId is taken from the stored record rather than from the caller, so the returned
            // DTO reflects the record that was actually updated.
            updateDto.VisitId = checkListDataObject.VisitUid;
            return CommandResult.Success(updateDto);
        }

    }
}
