/*
 * Runs the server side of care plan work. It searches patient history, list tables, people and
 * observation items, and it saves and deletes care plans, health concerns, goals, interventions,
 * goal reviews and goal–intervention links, all inside the caller's ObjectContext. Most save and
 * delete methods first load rows with FetchEntityList, then find the entity or create it, apply
 * each field through a history utility built for the plan and an effective date, and call
 * SaveChanges only when a row or relation changed. The effective date is today unless a visit is
 * given, and that date is also handed to the DTO mapping. Audit text goes through audit and the
 * DetailedAudit overloads, and same-day hard deletes run stored procedures whose return codes are
 * turned into messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AppService.Core.Models.CarePlan;
using AppService.Core.Models.Common;
using AppService.Core.Services.Auditing;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.CarePlan.Interfaces;
using cyviRix.FrameworkBO.CarePlan;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using Neo.Database;
using Neo.Framework;

namespace FrameworkBO.Server.CarePlan
{
	/// <summary>
	/// Server implementation of IServerCarePlanService. It builds on CarePlanService, from which it
	/// takes GetVisitDate, SameDay, TableFoundChanged, DeserializeParams, the relation enums and
	/// the failure message fields used below.
	/// </summary>
	public class ServerCarePlanService : CarePlanService, IServerCarePlanService  
    {
        /// <summary>
        /// Returns the active patient history details in one history group whose question text
        /// matches search, sorted by question name. When a visit is given, only details dated on or
        /// before that visit are returned. A search of fewer than two characters returns an empty
        /// list without touching the database.
        /// </summary>
        public IEnumerable<PatientHistoryItemDto> SearchPatientHistory(ObjectContext objectContext, Guid patientId, 
            Guid historyGroupId, string search, int top, bool contains, Guid? visitUid = null)
        {
            List<PatientHistoryItemDto> resultList = new List<PatientHistoryItemDto>();
            // Null, empty and one-character searches skip all work, so "a" returns an empty list
            // while "ab" runs the query.
            if (!string.IsNullOrEmpty(search) && search.Length > 1)
            {
                Neo.Core.NeoDate? visitDate = null;
                // The visit date is looked up only for a real visit id. Guid.Empty is treated the
                // same as no visit, and visitDate stays null.
                if (visitUid != null && visitUid != Guid.Empty)
                {
                    visitDate = GetVisitDate( visitUid.Value, objectContext );
                }

                // The search becomes a LIKE pattern. With contains set, "ab" becomes "%ab%" and
                // matches anywhere in the text; otherwise it becomes "ab%" and matches only as a
                // prefix.
                if (contains)
                {
                    search = "%" + search + "%";
                }
                else
                {
                    search = search + "%";
                }
                // Loads the patient's history rows for the group into objectContext, passing the
                // pattern and the top count to the named load. The date parameter is always null
                // here, so visit filtering is done in memory below rather than by the load.
                objectContext.FetchEntityList("LoadPatientHistoryByHistoryGroup",
                    new object[]
                    {
                        "@patientUid",
                        patientId,
                        "@historyGroupUid",
                        historyGroupId,
                        "@questionText",
                        search,
                        "@top",
                        top,
                        "@date",
                        null
                    });

                // The details read back from the context are ordered by QuestionName, so callers
                // get an alphabetical list.
                FetchSpecification<PatientHistoryDetail> fetchSpec = new FetchSpecification<PatientHistoryDetail>();
                fetchSpec.SortOrderings = new[]
                {
                    new PropertyComparer("QuestionName", SortDirection.Ascending)
                };
                // Iterates every PatientHistoryDetail the context returns for this specification.
                // The rows loaded by the call above are what this loop sees.
                foreach (var item in objectContext.GetObjects<PatientHistoryDetail>(fetchSpec))
                {
                    // Details whose parent history row has an InactiveDate are left out whatever
                    // the visit filter says.
                    if (item.PatientHistory.InactiveDate == null)
                    {
                        bool add = false;
                        // With a visit, a detail is kept only if it is not later than the visit
                        // date. Without a visit, every active detail is kept.
                        if (visitUid != null && visitUid != Guid.Empty)
                        {
                            // A history row with no VisitUid is dated by its own ActiveDate. For
                            // example, a row active on the 3rd is kept for a visit on the 5th but
                            // not for one on the 2nd.
                            if (item.PatientHistory.IsDBNullValue("VisitUid"))
                            {
                                if (item.PatientHistory.ActiveDate <= visitDate)
                                {
                                    add = true;
                                }
                            }
                            else
                            {
                                // A history row linked to a visit is dated by that visit's
                                // VisitDate instead of its ActiveDate.
                                if (item.PatientHistory.Visit.VisitDate <= visitDate)
                                {
                                    add = true;
                                }
                            }
                        }
                        else
                        {
                            add = true;
                        }

                        if (add)
                        {
                            // Each kept detail is mapped to the DTO in the sorted order, so the
                            // result keeps the QuestionName ordering.
                            resultList.Add(item.Map<PatientHistoryItemDto>());
                        }
                        
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns all active patient history details in a history group, with the same visit-date
        /// filter and QuestionName ordering as SearchPatientHistory but with no text filter.
        /// </summary>
        public IEnumerable<PatientHistoryItemDto> GetPatientHistoryList(ObjectContext objectContext, Guid patientId,
            Guid historyGroupId, Guid? visitUid = null)
        {
            List<PatientHistoryItemDto> resultList = new List<PatientHistoryItemDto>();
            Neo.Core.NeoDate? visitDate = null;
            if (visitUid != null && visitUid != Guid.Empty)
            {
                visitDate = GetVisitDate( visitUid.Value, objectContext );
            }

            // The same named load as the search, but with a null question text and a top of -1
            // instead of a caller-supplied count.
            objectContext.FetchEntityList("LoadPatientHistoryByHistoryGroup",
                new object[]
                {
                    "@patientUid",
                    patientId,
                    "@historyGroupUid",
                    historyGroupId,
                    "@questionText",
                    null,
                    "@top",
                    -1,
                    "@date",
                    null
                });

            FetchSpecification<PatientHistoryDetail> fetchSpec = new FetchSpecification<PatientHistoryDetail>();
            fetchSpec.SortOrderings = new[]
            {
                new PropertyComparer("QuestionName", SortDirection.Ascending)
            };
            // The same filter as in SearchPatientHistory: inactive rows are dropped, and with a
            // visit only rows dated on or before it are kept.
            foreach (var item in objectContext.GetObjects<PatientHistoryDetail>(fetchSpec))
            {
                if (item.PatientHistory.InactiveDate == null)
                {
                    bool add = false;
                    if (visitUid != null && visitUid != Guid.Empty)
                    {
                        // With no VisitUid on the history row, its ActiveDate is compared with the
                        // visit date.
                        if (item.PatientHistory.IsDBNullValue("VisitUid"))
                        {
                            if (item.PatientHistory.ActiveDate <= visitDate)
                            {
                                add = true;
                            }
                        }
                        else
                        {
                            // Visit-linked rows are compared by their visit's VisitDate.
                            if (item.PatientHistory.Visit.VisitDate <= visitDate)
                            {
                                add = true;
                            }
                        }
                    }
                    else
                    {
                        // When no visit is given, every active detail is included.
                        add = true;
                    }

                    if (add)
                    {
                        resultList.Add(item.Map<PatientHistoryItemDto>());
                    }

                }
            }

            return resultList;
        }

        /// <summary>
        /// Returns the goal history rows for one goal grouping in one patient care plan, mapped to
        /// GoalDto. The history utility and today's date are passed to the mapping.
        /// </summary>
        public IEnumerable<GoalDto> GetGoalHistory(ObjectContext objectContext, Guid patientCarePlanUid, Guid groupingUid, Guid? visitUid = null)
        {
            List<GoalDto> resultList = new List<GoalDto>();
            // The date is always today here; visitUid goes only to the load below and does not
            // change the date used for mapping.
            DateTime today = NeoDate.Today;
            // Loads the goal history for the plan and grouping, with the optional visit, into
            // objectContext before the local query below reads from it.
            objectContext.FetchEntityList("LoadCarePlanGoalHistory",
                new object[]
                {
                    "@patientCarePlanUid",
                    patientCarePlanUid,
                    "@groupingUid",
                    groupingUid,
                    "@visitUid",
                    visitUid
                });

            // The query is limited by conditions on the care plan uid and the grouping uid, so
            // rows of other plans or groupings already in the context are not returned.
            FetchSpecification fetchSpec = new FetchSpecification(typeof(cyviRix.Prm.BusinessObject.PatientCP_GoalHistory));
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("PatientCP_CarePlanUid", DynamicQualifier.ComparisonType.EqualTo, patientCarePlanUid);
            dq.AppendCondition("GroupingUid", DynamicQualifier.ComparisonType.EqualTo, groupingUid);
            fetchSpec.Qualifier = dq.Qualifer;
            // Reads with GetLocalObjects, so only rows already held by objectContext are
            // considered. That is why the FetchEntityList call has to come first.
            var foundItems = objectContext.GetLocalObjects<cyviRix.Prm.BusinessObject.PatientCP_GoalHistory>(fetchSpec);

            // One utility, keyed by the care plan uid and today, is shared by every mapped row.
            var utility = new cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.GoalHistoryUtility(patientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext);

            foreach (var item in foundItems)
            {
                // This mapping passes true as its last argument, while the save and delete methods
                // pass false.
                resultList.Add(item.Map<GoalDto>(utility.Param(), today.Param(), true.Param()));
            }
            return resultList;
        }

        /// <summary>
        /// Creates or updates a patient care plan, keeps its care team in step with carePlanItem,
        /// and saves when the plan row changed. It audits the add and the save and returns the plan
        /// mapped with the effective date. An empty patientCarePlanUid always creates a new plan.
        /// </summary>
        public CarePlanListItemDto SaveCarePlan(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientUid, Guid patientCarePlanUid,
     CarePlanListItemDto carePlanItem, Guid userUid, bool addToListTable = false)
        {
            DateTime today = NeoDate.Today;
            // A non-empty VisitId makes the visit's date the effective date. That date is used
            // only for the returned mapping.
            if (carePlanItem.VisitId != Guid.Empty)
            {
                today = GetVisitDate( carePlanItem.VisitId, objectContext );
            }

            // Loads the care plan rows for this patient and plan into objectContext, so the
            // FindFirst below can find an existing plan.
            objectContext.FetchEntityList("LoadCarePlanItem",
                new object[]
                {
                    "@patientUid",
                    patientUid,
                    "@patientCarePlanUid",
                    patientCarePlanUid
                });

            var factory = new PatientCP_CarePlanFactory(objectContext);

            PatientCP_CarePlan carePlan = null;
            // The lookup needs both the patient and the plan uid to match. A plan uid that belongs
            // to another patient therefore yields null and falls through to the insert path.
            if (patientCarePlanUid != Guid.Empty)
            {
                carePlan = factory.FindFirst("PatientUid = {0} AND PatientCP_CarePlanUid = {1}", patientUid, patientCarePlanUid);
            }

            // With addToListTable, the plan name is found in, or added to, the ListCP_CarePlan
            // table, and that row's uid is written into carePlanItem before CreateCarePlan
            // receives it.
            if (addToListTable)
            {
                var listItem = AddToListTable<ListCP_CarePlan>(carePlanItem.Name, objectContext);
                carePlanItem.ListCarePlanUid = listItem.CP_CarePlanUid;
            }

            // this is an insert
            if (carePlan == null)
            {
                // No existing plan was found, so a new one is created from the DTO, tied to the
                // patient and audited as an add.
                carePlan = CreateCarePlan(carePlanItem, objectContext, userUid);
                carePlan.PatientUid = patientUid;
                audit(auditService, carePlanItem.Name, "Added a new care plan", "user", carePlan.PatientUid);
            }

            // The modifier, name and notes are copied on every call, for new and existing plans
            // alike.
            carePlan.LastModifiedByUid = userUid;
            carePlan.Name = carePlanItem.Name;
            carePlan.Notes = carePlanItem.Notes;

            // Care team changes are applied before the RowState check below. The result returned
            // by SaveCareTeamMember is not inspected here.
            SaveCareTeamMember( auditService, carePlan, objectContext, carePlanItem, userUid );

            // SaveChanges runs only when the plan row itself is not Unchanged. VisitUid is stamped
            // only in that case, so a call that changes nothing leaves the stored visit as it was.
            if (carePlan.RowState != DataRowState.Unchanged)
            {
                carePlan.VisitUid = carePlanItem.VisitId;
                objectContext.SaveChanges( true, 30 );
            }
            // This audit line is written on every call, including when nothing was saved.
            audit(auditService, carePlan.Name, "Saved care plan", "user", carePlan.PatientUid);

            // The returned DTO is mapped with the effective date, which is the visit date when one
            // was given.
            return carePlan.Map<CarePlanListItemDto>(today.Param());
        }

        /// <summary>
        /// Applies carePlanItem.CareTeam to the plan's care team rows in objectContext without
        /// saving. Rows missing from the list are deleted, listed rows get their notes updated, and
        /// list items with no row id get new rows. Any exception is caught and turned into a failed
        /// CommandResult carrying one error message.
        /// </summary>
        CommandResult SaveCareTeamMember(IWebApiAuditService auditService, PatientCP_CarePlan cp, ObjectContext oc,
                                               CarePlanListItemDto carePlanItem, Guid userUid)
        {
            // Starts with an empty result list, so the success path returns whatever IsValid
            // reports for no errors.
            var validationResults = new ValidationResults(new List<ValidationResult>());
            try
            {
                // Only for a plan created in this call (RowState Added): one member row is built
                // for each DTO entry and added to the plan's care team collection.
                if ( cp.RowState == DataRowState.Added && carePlanItem.CareTeam != null )
                {
                    var dbPcpFactory = new PatientCP_CareTeamFactory( oc );
                    foreach ( var item in carePlanItem.CareTeam )
                    {
                        var newDbCarePlanMember = dbPcpFactory.CreateObject();
                        newDbCarePlanMember.LastModifiedByUid = userUid;
                        // Each absent nullable id is stored as Guid.Empty, so a member given only
                        // a ProviderUid gets empty PersonContactUid and UserUid values.
                        newDbCarePlanMember.ProviderUid = item.ProviderUid.HasValue ? item.ProviderUid.Value : Guid.Empty;
                        newDbCarePlanMember.PersonContactUid = item.PersonContactUid.HasValue ? item.PersonContactUid.Value : Guid.Empty;
                        newDbCarePlanMember.UserUid = item.UserUid.HasValue ? item.UserUid.Value : Guid.Empty;
                        newDbCarePlanMember.PatientCP_CarePlanUid = cp.PatientCP_CarePlanUid;
                        cp.PatientCP_CareTeamPatientCP_CarePlan.Add( newDbCarePlanMember );
                    }
                }

                // Loads the plan's care team members from the database into oc, so the local query
                // below can see both the stored rows and the ones just added.
                oc.FetchEntityList("LoadCarePlanCareTeamMembers",
                             new object[]
                                 {
                                     "@patientCarePlanUid", cp.PatientCP_CarePlanUid
                                 });

                var fetchSpec = new FetchSpecification(typeof(PatientCP_CareTeam));

                fetchSpec.Qualifier = Qualifier
                    .Format("PatientCP_CarePlanUid={0}",
                            cp.PatientCP_CarePlanUid);

                // Reads the team rows held locally in oc for this plan uid.
                var dbPatientCP_CareTeamCol =
                    oc.GetLocalObjects<PatientCP_CareTeam>(fetchSpec);

                var carePlanCareTeamFact = new PatientCP_CareTeamFactory( oc );
                // A null CareTeam leaves the existing members untouched, while an empty list
                // deletes all of them, because no stored row finds a match.
                if ( carePlanItem.CareTeam != null )
                {
                    foreach ( var ct in dbPatientCP_CareTeamCol )
                    {
                        ct.LastModifiedByUid = userUid;
                        // Stored rows are matched to DTO entries by PatientCP_CareTeamUid. Every
                        // row is stamped with the current user before the match is checked.
                        var localCareTeamMember = carePlanItem.CareTeam.Find(x => x.PatientCP_CareTeamUid == ct.PatientCP_CareTeamUid);
                        if ( localCareTeamMember == null )
                        {
                            // The deletion is audited with the member's full name before Delete is
                            // called, while the row and its relations can still be read.
                            audit( auditService, ct.PatientCP_CarePlan.Name, "Delete care team member: " + ct.Person.FullName, "user", ct.PatientCP_CarePlan.PatientUid );
                            ct.Delete();
                        }
                        else
                        {
                            // Matched members take only Notes from the DTO; their provider,
                            // contact and user ids are not changed here.
                            ct.Notes = localCareTeamMember.Notes;
                        }
                    }

                    foreach ( var item in carePlanItem.CareTeam )
                    {
                        // DTO entries with an empty PatientCP_CareTeamUid are treated as new
                        // members, and a new row is created for each one.
                        if ( item.PatientCP_CareTeamUid == Guid.Empty )
                        {
                            var newCareTeam = carePlanCareTeamFact.CreateObject();
                            newCareTeam.LastModifiedByUid = userUid;
                            newCareTeam.PatientCP_CarePlanUid = cp.PatientCP_CarePlanUid;
                            newCareTeam.ProviderUid = item.ProviderUid.HasValue ? item.ProviderUid.Value : Guid.Empty;
                            newCareTeam.UserUid = item.UserUid.HasValue ? item.UserUid.Value : Guid.Empty;
                            newCareTeam.PersonContactUid = item.PersonContactUid.HasValue ? item.PersonContactUid.Value : Guid.Empty;
                            newCareTeam.Notes = item.Notes;
                            // Each addition is audited with the member's full name and the plan's
                            // name and patient.
                            audit( auditService, newCareTeam.PatientCP_CarePlan.Name, "Add care team member: " + newCareTeam.Person.FullName, "user", newCareTeam.PatientCP_CarePlan.PatientUid );
                        }
                    }
                }

                return new CommandResult( validationResults.IsValid, validationResults );
            }
            catch ( Exception )
            {
                // Any exception in the steps above ends up here. The caller gets a failed result
                // with this message, and no exception is rethrown.
                validationResults.Errors.Add( new ValidationResult( "Error saving care plan team member(s)" ) );
                return new CommandResult( validationResults.IsValid, validationResults );
            }
        }

            /// <summary>
            /// Creates or updates a health concern history row in a care plan, links it to a list
            /// table row when asked, updates its observation, problem diagnosis and patient history
            /// relations, and saves when anything changed. Each relation that changed is audited
            /// with before and after values, and the saved row is returned mapped with the
            /// effective date.
            /// </summary>
            public HealthConcernDto SaveHealthConcern(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientHealthConcernHistoryUid,
    HealthConcernDto healthConcern, Guid userUid, bool addToListTable = false)
        {
            DateTime today = NeoDate.Today;
            // A non-empty VisitId makes the visit's date the effective date, and the history
            // utility below is built with that date.
            if (healthConcern.VisitId != Guid.Empty)
            {
                today = GetVisitDate( healthConcern.VisitId, objectContext );
            }

            // Loads the concern rows for the plan and this history uid into objectContext before
            // the FindFirst lookup.
            objectContext.FetchEntityList("LoadCareHealthConcern",
                new object[]
                {
                    "@patientCarePlanUid",
                    healthConcern.PatientCarePlanUid,
                    "@PatientCP_HealthConcernHistoryUid",
                    patientHealthConcernHistoryUid
                });

            // The utility is keyed by the care plan uid and carries the effective date and the
            // user. It creates the concern row and applies every field update below.
            var utility = new cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory.HealthConcernsHistoryUtility(
                healthConcern.PatientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext, userUid);

            var factory = new PatientCP_HealthConcernHistoryFactory(objectContext);

            PatientCP_HealthConcernHistory hcRecord = null;
            // An empty history uid skips the lookup, so a new concern is created. A uid not found
            // for this plan also ends up as an insert.
            if (patientHealthConcernHistoryUid != Guid.Empty)
            {
                hcRecord = factory.FindFirst("PatientCP_CarePlanUid = {0} AND PatientCP_HealthConcernHistoryUid = {1}", healthConcern.PatientCarePlanUid, patientHealthConcernHistoryUid);
            }

            // first check to see if we need to add a reference to the health concerns table
           if (addToListTable)
            {
                // Forces the link target to ListCP_HealthConcern, so both switches below use the
                // list row that was found or created.
                healthConcern.TableName = "ListCP_HealthConcern";
                var listItem = AddToListTable<ListCP_HealthConcern>(healthConcern.Concern, objectContext);

                listItem.LastModifiedByUid = userUid;
                healthConcern.TableId = listItem.CP_HealthConcernUid;
                // IsRisk is copied only onto a list row created just now. An existing list row
                // keeps its own IsRisk value.
                if (listItem.RowState == DataRowState.Added)
                {
                    listItem.IsRisk = healthConcern.IsRisk;
                }
            }

            // this is an insert
            // We insert the base concern record to the PatientCP_HealthConcernHistory
            // then we update the concern row with the associated prm table reference such as ListCP_HealthConcern or ListDisease, etc
            if (hcRecord == null)
            {
                // Picks how the new concern row is created from the table the DTO points at,
                // passing TableId as the linked row.
                switch (healthConcern.TableName)
                {
                    case "ListCP_HealthConcern":
                        hcRecord =
                            utility.AddHealthConcernForListHealthConcern(healthConcern.Concern,
                                                                         healthConcern.TableId);
                        break;

                    case "ListDisease":
                        hcRecord =
                            utility.AddHealthConcernForListDisease(healthConcern.Concern,
                                                                   healthConcern.TableId);
                        break;

                    case "ListAnswer":
                        hcRecord =
                            utility.AddHealthConcernForListAnswer(healthConcern.Concern,
                                                                  healthConcern.TableId);
                        break;

                    case "ListQuestion":
                        hcRecord =
                            utility.AddHealthConcernForListQuestion(healthConcern.Concern,
                                                                    healthConcern.TableId);
                        break;
                }

                // Any other TableName leaves hcRecord null, and the concern is created as a plain,
                // unlinked concern. Only this path writes an add audit line here.
                if (hcRecord == null)
                {
                    // base health concern
                    hcRecord = utility.AddHealthConcern(healthConcern.Concern);
                    audit(auditService, hcRecord.PatientCP_CarePlan.Name, "Adding Health Concern: " + healthConcern.Concern, "user", hcRecord.PatientCP_CarePlan.PatientUid);
                }

                // The new row is tied to the plan given in the DTO.
                hcRecord.PatientCP_CarePlanUid = healthConcern.PatientCarePlanUid;
            }

            // Records the names of the current related observation items before any update, for
            // the BEFORE part of the audit. Rows already marked Deleted or Detached are left out.
            List<string> originalObservationItems = new List<string>();
            foreach (var value in hcRecord.RelPatientCP_HealthConcern_ObservationItemPatientCP_HealthConcernHistory)
            {
                if (value.RowState != DataRowState.Deleted && value.RowState != DataRowState.Detached)
                {
                    originalObservationItems.Add(value.ObservationItem.Name);
                }
            }

            List<string> originalProblemDiagnosis = new List<string>();

            foreach (var value in hcRecord.RelPatientCP_HealthConcern_PatientProblemDiagnosisPatientCP_HealthConcernHistory)
            {
                if (value.RowState != DataRowState.Deleted && value.RowState != DataRowState.Detached)
                {
                    originalProblemDiagnosis.Add( value.PatientProblemDiagnosisHistory.Name );
                }
            }

            List<string> originalPatientHistory = new List<string>();
            foreach (var value in hcRecord.RelPatientCP_HealthConcern_PatientHistoryPatientCP_HealthConcernHistory)
            {
                if (value.RowState != DataRowState.Deleted && value.RowState != DataRowState.Detached)
                {
                    // Patient history relations are recorded as "question:answer", the same shape
                    // DetailedAudit uses for the AFTER side.
                    originalPatientHistory.Add(value.PatientHistoryDetail.QuestionName + ":" + value.PatientHistoryDetail.AnswerName);
                }
            }


            // When the link target changed, all four link columns are cleared first, so the row
            // ends up linked to at most one table. The Concern text is then taken from the newly
            // linked row's name.
            if (TableFoundChanged(hcRecord, healthConcern.TableName, healthConcern.TableId))
            {
                // clear the fields to update
                hcRecord.CP_HealthConcernUid = Guid.Empty;
                hcRecord.DiseaseUid = Guid.Empty;
                hcRecord.AnswerUid = Guid.Empty;
                hcRecord.QuestionUid = Guid.Empty;
                // A TableName outside these four cases leaves all four link columns empty and the
                // Concern text unchanged.
                switch (healthConcern.TableName)
                {
                    case "ListCP_HealthConcern":
                        // The key is set first, so Concern is read from the newly linked row.
                        hcRecord.CP_HealthConcernUid = healthConcern.TableId;
                        healthConcern.Concern = hcRecord.CP_HealthConcern.Name;
                        break;

                    case "ListDisease":
                        hcRecord.DiseaseUid = healthConcern.TableId;
                        healthConcern.Concern = hcRecord.Disease.Name;
                        break;

                    case "ListAnswer":
                        hcRecord.AnswerUid = healthConcern.TableId;
                        healthConcern.Concern = hcRecord.Answer.Name;
                        break;

                    case "ListQuestion":
                        hcRecord.QuestionUid = healthConcern.TableId;
                        healthConcern.Concern = hcRecord.Question.Name;
                        break;
                }
            }

            // Each update returns the row, and hcRecord is reassigned every time so the next
            // update works on what the utility returned.
            hcRecord = utility.UpdateConcern(hcRecord, healthConcern.Concern);
            hcRecord = utility.UpdateStatus(hcRecord, healthConcern.StatusUid);
            hcRecord = utility.UpdateIsRisk(hcRecord, healthConcern.IsRisk);
            hcRecord = utility.UpdateNotes(hcRecord, healthConcern.Notes);
          
            // update the observations.  This is a M:M table.
            bool observationsChanged = false;
            bool problemDiagnosisChanged = false;
            bool patientHistoryChanged = false;

            // Fetches the group's history list for the row's grouping at the effective date. The
            // three relation updates below each receive this list.
            var latestRow = utility.GetGroupHistoryList(hcRecord.GroupingUid, today, true).ToList();
            // A null DTO list becomes a null argument through ?., so the utility receives null
            // rather than an empty sequence. The out flag says whether the relation set changed.
            hcRecord = utility.UpdateRelatedObservationItems(hcRecord, latestRow, healthConcern.PatientObservationItems?.Select(x => x.ObservationItemUid), out observationsChanged);
            if (observationsChanged)
            {
                // Audits the observation change only when the utility reported one, comparing the
                // names recorded earlier with the DTO's items.
                DetailedAudit(auditService, hcRecord.PatientCP_CarePlan.Name, originalObservationItems, healthConcern, CarePlanService.HealthConcernRelations.Observation);
            }

            // Problem diagnoses are matched by their GroupingUid values from the DTO.
            hcRecord = utility.UpdateRelatedPatientProblemDiagnosis(hcRecord, latestRow, healthConcern.RelatedPatientProblemDiagnoses?.Select(x => x.GroupingUid), out problemDiagnosisChanged);
            if (problemDiagnosisChanged)
            {
                DetailedAudit(auditService, hcRecord.PatientCP_CarePlan.Name, originalProblemDiagnosis, healthConcern, CarePlanService.HealthConcernRelations.ProblemDiagnosis);
            }

            // Patient history relations are matched by PatientHistoryDetailId values from the DTO.
            hcRecord = utility.UpdateRelatedPatientHistory(hcRecord, latestRow, healthConcern.RelatedPatientHistory?.Select(x => x.PatientHistoryDetailId), out patientHistoryChanged);
            if (patientHistoryChanged)
            {
                DetailedAudit(auditService, hcRecord.PatientCP_CarePlan.Name, originalPatientHistory, healthConcern, CarePlanService.HealthConcernRelations.PatientHistory);
            }

            // A relation change alone is enough to save, even when the concern row's own fields
            // are unchanged.
            bool foundChange = observationsChanged || problemDiagnosisChanged || patientHistoryChanged;
            if (hcRecord.HasChanges || foundChange)
            {
                // VisitUid and the modifier are stamped only when a save happens. The audit line
                // follows SaveChanges, so it is written only after the save call returns.
                hcRecord.VisitUid = healthConcern.VisitId;
                hcRecord.LastModifiedByUid = userUid;
                objectContext.SaveChanges( true, 30 );
                audit(auditService, hcRecord.PatientCP_CarePlan.Name, "Saved Changes to Health Concern: " + healthConcern.Concern, "user", hcRecord.PatientCP_CarePlan.PatientUid);
            }

            // The saved row is mapped with the utility, the effective date and false.
            return hcRecord.Map<HealthConcernDto>(utility.Param(), today.Param(), false.Param());
        }

        /// <summary>
        /// Creates or updates a goal history row in a care plan, optionally adding the goal name to
        /// ListCP_Goal, and applies the name, values, time frames, provider, observation, question,
        /// answer, goal link, notes and related health concerns. It saves and audits when the row
        /// or its related concerns changed, and returns the goal mapped with the effective date.
        /// </summary>
        public GoalDto SaveGoal(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientGoalHistoryUid,
      GoalDto goal, Guid userUid, bool addToListTable = false)
        {
            // Records whether an existing goal row was found; it is passed on to the
            // related-concern audit.
            bool preExisted = false;
            // A default NeoDate is used as the birth date when the patient's birthdate cannot be
            // read. It feeds every time frame calculation below.
            Neo.Core.NeoDate birthDate = new Neo.Core.NeoDate();
            DateTime today = NeoDate.Today;
            if (goal.VisitId != Guid.Empty)
            {
                today = GetVisitDate( goal.VisitId, objectContext );
            }

            objectContext.FetchEntityList("LoadCarePlanGoal",
                new object[]
                {
                    "@patientCarePlanUid",
                    goal.PatientCarePlanUid,
                    "@PatientCP_GoalHistoryUid",
                    patientGoalHistoryUid
                });

            var utility = new cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.GoalHistoryUtility(
                goal.PatientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext, userUid);

            var factory = new PatientCP_GoalHistoryFactory(objectContext);

            PatientCP_GoalHistory item = null;
            if (patientGoalHistoryUid != Guid.Empty)
            {
                // The lookup needs both the plan uid and the history uid to match, so a history
                // uid from another plan leads to a new goal.
                item = factory.FindFirst("PatientCP_CarePlanUid = {0} AND PatientCP_GoalHistoryUid = {1}", goal.PatientCarePlanUid, patientGoalHistoryUid);
            }

            TimespanControlProperties timespanProperties;

            // With addToListTable, the goal name is found in, or added to, ListCP_Goal, and its
            // uid becomes goal.GoalUid. That uid is later used as the grouping for a new goal and
            // by UpdateGoalUid.
            if (addToListTable)
            {
                var goalListItem = AddToListTable<ListCP_Goal>(goal.Name, objectContext);
                goal.GoalUid = goalListItem.CP_GoalUid;
                // Value, operator and observation defaults are copied only onto a list row created
                // now. An existing list row keeps its stored values.
                if (goalListItem.RowState == DataRowState.Added)
                {
                    if (goal.Values != null)
                    {
                        goalListItem.GoalValue = goal.Values.GoalValue;
                        // The operator enum is stored as a short, and Value1 and Value2 are copied
                        // only when they have values.
                        goalListItem.Operator = (short) goal.Values.Operator;
                        if (goal.Values != null && goal.Values.Value1 != null)
                        {
                            goalListItem.Value1 = goal.Values.Value1.Value;
                        }
                        if (goal.Values != null && goal.Values.Value2 != null)
                        {
                            goalListItem.Value2 = goal.Values.Value2.Value;
                        }
                    }

                    if (goal.Observation != null)
                    {
                        goalListItem.ObservationItemUid = goal.Observation.ObservationItemUid;
                    }
                }

            }

            // A new goal uses goal.GoalUid as its grouping uid, or Guid.Empty when none is set.
            if (item == null)
            {
                Guid groupingUid = Guid.Empty;
                if (goal.GoalUid != null)
                {
                    groupingUid = (Guid)goal.GoalUid;
                }
                item = utility.AddGoal(goal.Name, groupingUid);
                item.PatientCP_CarePlanUid = goal.PatientCarePlanUid;
                preExisted = false;
            }
            else
            {
                // An existing goal row was found, so this call is an update.
                preExisted = true;
            }

            // Null time frames are replaced with the default empty time frame, so the
            // CreateTimespanControlProperties calls below can read Id and Value without null
            // checks.
            if (goal.AchievedDateTimeFrame == null)
            {
                goal.AchievedDateTimeFrame = CreateEmptyTimeFrameTypeDto();
            }

            if (goal.DateToAchieveTimeFrame == null)
            {
                goal.DateToAchieveTimeFrame = CreateEmptyTimeFrameTypeDto();
            }

            if (goal.StartDateTimeFrame == null)
            {
                goal.StartDateTimeFrame = CreateEmptyTimeFrameTypeDto();
            }

            if (goal.EndDateTimeFrame == null)
            {
                goal.EndDateTimeFrame = CreateEmptyTimeFrameTypeDto();
            }

            if (goal.PatientCarePlanUid != Guid.Empty)
            {
                // Through ?. a missing plan or patient makes the left side null, and null == true
                // is false, so the birth date stays at its default. Otherwise it is read only when
                // the Birthdate column is not DBNull.
                if ( !item.PatientCP_CarePlan?.Patient?.Person.IsDBNullValue("Birthdate") == true )
                {
                    birthDate = item.PatientCP_CarePlan.Patient.Person.Birthdate;
                }
            }

            // The author is updated only when the DTO sets one. The name is always passed.
            if (goal.Author != null)
            {
                item = utility.UpdateAuthor(item, (PatientCP_GoalHistoryBase.Authors)goal.Author);
            }
            item = utility.UpdateName(item, goal.Name);

            // When Values is null, the goal value, operator and both values are left as they are.
            if (goal.Values != null)
            {
                item = utility.UpdateGoalValue(item, goal.Values.GoalValue);
                item = utility.UpdateOperator(item, goal.Values.Operator);
                item = utility.UpdateValue1(item, goal.Values.Value1);
                item = utility.UpdateValue2(item, goal.Values.Value2);
            }


            // Each of the four time frames is turned into timespan properties from its Id, its
            // Value and the birth date, and then applied to the row.
            timespanProperties = utility.CreateTimespanControlProperties( goal.AchievedDateTimeFrame.Id, goal.AchievedDateTimeFrame.Value, birthDate );
            item = utility.UpdateAchievedDateTimeFrame(item, timespanProperties);

            timespanProperties = utility.CreateTimespanControlProperties(goal.DateToAchieveTimeFrame.Id, goal.DateToAchieveTimeFrame.Value, birthDate);
            item = utility.UpdateDateToAchieveTimeFrame(item, timespanProperties);

            timespanProperties = utility.CreateTimespanControlProperties(goal.StartDateTimeFrame.Id, goal.StartDateTimeFrame.Value, birthDate);
            item = utility.UpdateStartDateTimeFrame(item, timespanProperties);

            timespanProperties = utility.CreateTimespanControlProperties(goal.EndDateTimeFrame.Id, goal.EndDateTimeFrame.Value, birthDate);
            item = utility.UpdateEndDateTimeFrame(item, timespanProperties);

            // The provider, question, answer, goal link and notes are passed on every call.
            // Observation is applied only when the DTO carries one.
            item = utility.UpdateProviderUid(item, goal.ProviderUid);

            if ( goal.Observation != null )
            {
                item = utility.UpdateObservationItemUid( item, goal.Observation.ObservationItemUid );
            }
            item = utility.UpdateQuestionUid(item, goal.QuestionUid);
            item = utility.UpdateAnswerUid(item, goal.AnswerUid);
            item = utility.UpdateGoalUid(item, goal.GoalUid);
            item = utility.UpdateNotes(item, goal.Notes);

            // Replaces the goal's related health concerns with the DTO's grouping uids. The out
            // flag tells whether that set changed.
            item = utility.UpdateRelatedHealthConcerns( item, goal.RelatedHealthConcernGroupingUids.ToList(), out var relatedConcernsChanged );
            if ( relatedConcernsChanged )
            {
                // The concern audit lists the DTO's grouping uids and is written only when the
                // relation set changed.
                DetailedAudit( auditService, item.PatientCP_CarePlan.Name, item.PatientCP_CarePlan.PatientUid, goal, preExisted, CarePlanService.GoalRelations.HealthConcern );
            }

            // Saves when the row changed or only its related concerns did; the modifier and visit
            // are stamped just before SaveChanges.
            if ( item.HasChanges || relatedConcernsChanged )
            {
                item.LastModifiedByUid = userUid;
                item.VisitUid = goal.VisitId;
                objectContext.SaveChanges( true, 30 );
                audit( auditService, item.PatientCP_CarePlan.Name, "Saved Changes to Goal: " + goal.Name, "user", item.PatientCP_CarePlan.PatientUid );
            }

            // The result is mapped with the utility, the effective date and false, as in the other
            // save methods.
            return item.Map<GoalDto>(utility.Param(), today.Param(), false.Param());
        }

        /// <summary>
        /// Creates or updates an intervention history row in a care plan, applies the description,
        /// notes, completed time frame and related goals, and saves when anything changed. Field
        /// changes are audited with before and after values, and the row is returned mapped with
        /// the effective date.
        /// </summary>
        public InterventionDto SaveIntervention(ObjectContext objectContext, IWebApiAuditService auditService, Guid patientInterventionHistoryUid,
    InterventionDto intervention, Guid userUid, bool addToListTable = false)
        {
            Neo.Core.NeoDate birthDate = new Neo.Core.NeoDate();
            DateTime today = NeoDate.Today;
            if (intervention.VisitId != Guid.Empty)
            {
                today = GetVisitDate( intervention.VisitId, objectContext );
            }

            objectContext.FetchEntityList("LoadCarePlanIntervention",
                new object[]
                {
                    "@patientCarePlanUid",
                    intervention.PatientCarePlanUid,
                    "@PatientCP_InterventionHistoryUid",
                    patientInterventionHistoryUid
                });

            var utility = new cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.InterventionHistoryUtility(
                intervention.PatientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext, userUid);

            var factory = new PatientCP_InterventionHistoryFactory(objectContext);

            PatientCP_InterventionHistory item = null;
            if (patientInterventionHistoryUid != Guid.Empty)
            {
                // An empty history uid, or one not found for this plan, creates a new
                // intervention.
                item = factory.FindFirst("PatientCP_CarePlanUid = {0} AND PatientCP_InterventionHistoryUid = {1}", intervention.PatientCarePlanUid, patientInterventionHistoryUid);
            }

            // Holds the row's values as they were before the update, for the BEFORE part of the
            // audit. For a new intervention it stays empty.
            var updatedIntervention = new InterventionDto();
            if (item == null)
            {
                Guid groupingUid = Guid.Empty;
                // New interventions always start with an empty grouping uid.
                item = utility.AddIntervention(intervention.Description, groupingUid);
                item.PatientCP_CarePlanUid = intervention.PatientCarePlanUid;
            }
            else
            {
                updatedIntervention.Description = item.Description;
                updatedIntervention.Notes = item.Notes;
                updatedIntervention.CompletedDate = item.CompletedDate;
                updatedIntervention.ActiveDate = item.ActiveDate;
            }

            if (intervention.CompletedTimeFrame == null)
            {
                intervention.CompletedTimeFrame = CreateEmptyTimeFrameTypeDto();
            }

            // The birth date is read only when the plan and patient exist and Birthdate is not
            // DBNull. Otherwise the default date feeds the time frame calculation.
            if ( item?.PatientCP_CarePlan?.Patient != null && !item.PatientCP_CarePlan.Patient.Person.IsDBNullValue("Birthdate") )
            {
                birthDate = item.PatientCP_CarePlan.Patient.Person.Birthdate;
            }

            item = utility.UpdateDescription(item, intervention.Description);
            item = utility.UpdateNotes(item, intervention.Notes);
            // The completed time frame uses the default empty time frame when the DTO had none.
            var timespanProperties = utility.CreateTimespanControlProperties(intervention.CompletedTimeFrame.Id, intervention.CompletedTimeFrame.Value, birthDate);
            item = utility.UpdateCompletedTimeFrame(item, timespanProperties);
            bool foundChange = false;
            // A null RelatedGoalGroupingUids leaves the goal relations untouched and foundChange
            // false. An empty list is passed on to the utility.
            if (intervention.RelatedGoalGroupingUids != null)
            {
                item = utility.UpdateRelatedHealthGoals(item, intervention.RelatedGoalGroupingUids.ToList(), out foundChange);
            }
            // Only field changes on the row are audited; a change only to the related goals is
            // saved without an audit line.
            if (item.HasChanges)
            {
                DetailedAudit(auditService, item.PatientCP_CarePlan.Name, updatedIntervention, item);
            }

            // A change to the related goals alone is enough to trigger SaveChanges.
            if (item.HasChanges || foundChange)
            {
                item.VisitUid = intervention.VisitId;
                item.LastModifiedByUid = userUid;
                objectContext.SaveChanges( true, 30 );
            }

            return item.Map<InterventionDto>(utility.Param(), today.Param(), false.Param());
        }

        /// <summary>
        /// Creates or updates a goal review for one goal grouping, setting its comments and
        /// achieved flag, and saves when the row changed. The review is returned mapped with the
        /// effective date.
        /// </summary>
        public GoalReviewDto SaveGoalReview(ObjectContext objectContext, Guid goalReviewGroupingUid, Guid careplanId, 
            GoalReviewDto review, Guid userUid)
        {
            DateTime today = NeoDate.Today;
            if (review.VisitId != Guid.Empty)
            {
                today = GetVisitDate( review.VisitId, objectContext );
            }

            // Loads the review rows for the plan, the goal grouping and the review uid into
            // objectContext.
            objectContext.FetchEntityList("LoadCarePlanGoalReview",
                new object[]
                {
                    "@patientCarePlanUid",
                    careplanId,
                    "@goalGroupingUid",
                    review.GoalGroupingUid,
                    "@PatientCP_GoalReviewHistoryUid",
                    review.ReviewUid
                });

            // This utility is keyed by the goal grouping uid, under the column name
            // PatientCP_GoalHistoryUid, rather than by a care plan uid.
            var utility = new cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.Reviews.GoalReviewHistoryUtility(
                review.GoalGroupingUid, "PatientCP_GoalHistoryUid", today, objectContext, userUid);

            var factory = new PatientCP_GoalReviewHistoryFactory(objectContext);

            PatientCP_GoalReviewHistory item = null;
            // goalReviewGroupingUid decides only whether a lookup is made. The filter itself uses
            // review.GroupingUid and review.ReviewUid.
            if (goalReviewGroupingUid != Guid.Empty)
            {
                item = factory.FindFirst("GroupingUid = {0} AND PatientCP_GoalReviewHistoryUid = {1}", review.GroupingUid, review.ReviewUid);
            }

            // this is an insert
            if (item == null)
            {
                // A missing review is created with the DTO's comments.
                item = utility.AddReview(review.Comments);
            }

            // The comment and achieved flag are applied for new and existing reviews alike.
            item = utility.UpdateComment(item, review.Comments);
            item = utility.UpdateAchieved(item, review.Achieved);
            // VisitUid and the modifier are stamped only when the review row changed.
            if (item.HasChanges)
            {
                item.VisitUid = review.VisitId;
                item.LastModifiedByUid = userUid;
                objectContext.SaveChanges( true, 30 );
            }
            return item.Map<GoalReviewDto>(utility.Param(), today.Param(), false.Param());
        }

		/// <summary>
		/// Deletes a patient care plan. A plan created today is removed by the DeleteCarePlan
		/// stored procedure. Any other plan is kept, marked IsDelete and made inactive with the
		/// reason in its notes. Failures come back as a failed CommandResult carrying the plan DTO.
		/// </summary>
		public CommandResult<CarePlanListItemDto> DeleteCarePlan(IAppServerDbContext dbContextProvider, ObjectContext objectContext, Guid patientUid, Guid patientCarePlanHistoryUid, CarePlanListItemDto carePlan, Guid userUid)
		{
			CommandResult<CarePlanListItemDto> commandResult = null;
			// userIsAdmin is never set to true in this method, so the reason check below always
			// applies.
			bool userIsAdmin = false;
			string reason = carePlan.ReasonForDelete;
			PatientCP_CarePlan itemToDelete =
				(PatientCP_CarePlan) objectContext.GetObjectFromTable("PatientCP_CarePlan", patientCarePlanHistoryUid);

			// The checks run in order: not found, already marked deleted, then missing reason.
			// Each one ends with a failure result.
			if (itemToDelete == null)
			{
				commandResult = CommandResult.Failure(carePlan, new ValidationResults(), carePlanNotFound);
			}
			else
			{
				if (itemToDelete.IsDelete)
				{
					commandResult = CommandResult.Failure(carePlan, new ValidationResults(), carePlanAlreadyMarkedDeleted);
				}
				else
				{
					// A null or empty ReasonForDelete stops the delete before any database work.
					if (!userIsAdmin && string.IsNullOrEmpty(reason))
					{
						commandResult = CommandResult.Failure(carePlan, new ValidationResults(), cannotDeleteCarePlanWithoutReason);
					}
					else
					{
						CarePlanListItemDto itemInTable;
						// A plan whose CreatedDate is on the same day as today is removed for
						// good. Every other plan gets a soft delete.
						if (itemToDelete != null && SameDay(itemToDelete.CreatedDate, NeoDate.Today))
						{
							// The stored procedure runs on its own SqlConnection built from
							// dbContextProvider, separately from objectContext.
							int resultCode = DeleteCarePlanFromDb(patientUid, patientCarePlanHistoryUid, dbContextProvider);
							// Positive return codes become a failure with a message from the error
							// table. Zero and negative codes count as success.
							if (resultCode > 0)
							{
								// wrong user type or no reason for delete, return error message
								string errorMessage = GetDeleteMessageFromReturnCode(resultCode, "a Care Plan");
								commandResult = CommandResult.Failure(carePlan, new ValidationResults(), errorMessage);
								return commandResult;
							}
						}
						else
						{
							// if same day, delete the record.  
							// otherwise, just set inactive and isDelete
							itemToDelete.IsDelete = true;
							// The soft delete overwrites the plan's Notes with the delete reason
							// and sets InactiveDate to the local current time.
							itemToDelete.Notes = reason;
							itemToDelete.InactiveDate = System.DateTime.Now;
						}
						// Saves only when the row is not Unchanged, which is the case after a soft
						// delete.
						if (itemToDelete.RowState != DataRowState.Unchanged)
						{
							objectContext.SaveChanges( true, 30 );
						}

						// On success the returned DTO is a placeholder carrying only the ids and a
						// fixed "Row has been deleted." name.
						itemInTable = new CarePlanListItemDto {PatientCarePlanUid = patientCarePlanHistoryUid, PatientUid = patientUid, Name = "Row has been deleted."};
						commandResult = CommandResult.Success(itemInTable);
					}
				}
			}
			return commandResult;
		}

        /// <summary>
        /// Deletes a health concern history row. A user the utility allows to modify history can
        /// hard delete a concern whose grouping began today through a stored procedure. Otherwise
        /// the row is marked deleted with the reason. A deleted row comes back as a placeholder
        /// DTO, and a soft-deleted row is mapped again.
        /// </summary>
        public CommandResult<HealthConcernDto> DeleteHealthConcern(IAppServerDbContext dbContextProvider, ObjectContext objectContext, Guid PatientCP_HealthConcernHistoryUid, 
            HealthConcernDto healthConcern, Guid userUid)
        {
            CommandResult<HealthConcernDto> commandResult = null;
            bool userIsAdmin = false;
            string reason = healthConcern.ReasonForDelete;
            DateTime today = NeoDate.Today;
            // VisitDate, when present, replaces today as the date given to the utility and the
            // mapping.
            if (healthConcern.VisitDate.HasValue)
            {
                if ( healthConcern.VisitDate.HasValue )
                {
                    today = healthConcern.VisitDate.Value;
                }
            }

            var itemToDelete =
                (PatientCP_HealthConcernHistory)objectContext.GetObjectFromTable("PatientCP_HealthConcernHistory",
                                                                                 PatientCP_HealthConcernHistoryUid);
            if (itemToDelete == null)
            {
                // Fails when no row exists for the uid.
                commandResult = CommandResult.Failure(healthConcern, new ValidationResults(), healthConcernNotFound);
            }
            else if (itemToDelete.IsDelete)
            {
                // A row already marked deleted cannot be deleted again.
                commandResult = CommandResult.Failure(healthConcern, new ValidationResults(), healthConcernAlreadyMarkedDeleted);
            }
            else if (!itemToDelete.IsCurrentHistoryRow)
            {
                // Only the current row of a history group may be deleted, so older versions of the
                // concern are refused.
                commandResult = CommandResult.Failure(healthConcern, new ValidationResults(),
                                            healthConcernIsNotCurrentHistoryRow);
            }
            else
            {
                var dbConcernHistoryUtility =
                    new cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory.HealthConcernsHistoryUtility(
                        healthConcern.PatientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext);

                // CanModifyHistory decides both whether a reason is required and whether the
                // same-day hard delete is allowed.
                userIsAdmin = dbConcernHistoryUtility.CanModifyHistory(itemToDelete);

                // A user who cannot modify history must give a reason.
                if (!userIsAdmin && string.IsNullOrEmpty(reason))
                {
                    commandResult = CommandResult.Failure(healthConcern, new ValidationResults(), cannotDeleteHealthConcernWithoutReason);
                }
                else
                {
                    // Loads the whole history group of the concern, so the grouping's first row
                    // can be found below.
                    objectContext.FetchEntityList("LoadCarePlanHealthConcernHistory",
                                                  new object[]
                                                      {
                                                          "@patientCarePlanUid", healthConcern.PatientCarePlanUid,
                                                          "@groupingUid", itemToDelete.GroupingUid
                                                      });

                    bool isSameDay = false;
                    
                    var groupingItemFactory = new PatientCP_HealthConcernHistoryFactory(objectContext);
                    // Finds the row whose own uid equals the GroupingUid, that is, the row the
                    // group is keyed by, and uses its ActiveDate for the same-day test.
                    var groupingItemCurrentHistory = groupingItemFactory.FindFirst("PatientCP_HealthConcernHistoryUid = {0}",
                                                                    itemToDelete.GroupingUid);

                    // The comparison is with DateTime.Now. A group that became active yesterday
                    // fails the test and falls back to the soft delete.
                    if (dbConcernHistoryUtility.SameDay(groupingItemCurrentHistory.ActiveDate, DateTime.Now))
                    {
                        isSameDay = true;
                    }

                    // A hard delete needs both the permission and the same-day test. Either one
                    // missing leads to MarkAsDeleted with the reason.
                    if (userIsAdmin && isSameDay)
                    {
                        // The ids for the procedure come from itemToDelete, the row checked
                        // above.
                        int resultCode = dbConcernHistoryUtility.DeleteCarePlanConcernHistoryFromDb(itemToDelete.PatientCP_CarePlan.PatientUid,
                              itemToDelete.PatientCP_CarePlanUid,
                              PatientCP_HealthConcernHistoryUid,
                              itemToDelete.GroupingUid, dbContextProvider.DBContext.ConnectString);

                        // Positive return codes stop the delete with a message from the error
                        // table. Other codes go on to the save and the success result.
                        if (resultCode > 0)
                        {
                            // wrong user type or no reason for delete, return error message
                            string errorMessage = GetDeleteMessageFromReturnCode(resultCode, "a Concern");
                            commandResult = CommandResult.Failure(healthConcern, new ValidationResults(), errorMessage);
                            return commandResult;
                        }
                    }
                    else
                    {
                        // The soft delete is applied by the utility with the given reason;
                        // SaveChanges below then writes it.
                        dbConcernHistoryUtility.MarkAsDeleted(itemToDelete, reason);
                    }

                    // SaveChanges runs only when the row was changed in the context.
                    if (itemToDelete.RowState != DataRowState.Unchanged)
                    {
                        objectContext.SaveChanges(true, 30);
                    }
                    var updatedItem = new HealthConcernDto();
                    updatedItem.Concern = "Row has been deleted.";
                    // A row still present in the context is mapped back. A row in the Deleted or
                    // Detached state returns the placeholder with "Row has been deleted." as its
                    // Concern.
                    if (itemToDelete.RowState != DataRowState.Deleted && itemToDelete.RowState != DataRowState.Detached)
                    {
                        updatedItem = itemToDelete.Map<HealthConcernDto>(dbConcernHistoryUtility.Param(), today.Param(), false.Param());
                    }

                    commandResult = CommandResult.Success(updatedItem);
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Deletes a goal history row, with the same checks, same-day hard delete, soft delete and
        /// result mapping as DeleteHealthConcern but using the goal utility, the goal tables and
        /// the goal messages.
        /// </summary>
        public CommandResult<GoalDto> DeleteGoal(IAppServerDbContext dbContextProvider, ObjectContext objectContext, Guid patientGoalHistoryUid, GoalDto goal, Guid userUid)
        {
            CommandResult<GoalDto> commandResult = null;
            bool userIsAdmin = false;
            string reason = goal.ReasonForDelete;
            DateTime today = NeoDate.Today;
            if (goal.VisitDate.HasValue)
            {
                if (goal.VisitDate.HasValue)
                {
                    today = goal.VisitDate.Value;
                }
            }

            var itemToDelete =
                (PatientCP_GoalHistory)
                objectContext.GetObjectFromTable("PatientCP_GoalHistory", patientGoalHistoryUid);
            if (itemToDelete == null)
            {
                commandResult = CommandResult.Failure(goal, new ValidationResults(), goalNotFound);
            }
            else if (itemToDelete.IsDelete)
            {
                commandResult = CommandResult.Failure(goal, new ValidationResults(), goalAlreadyMarkedDeleted);
            }
            else if (!itemToDelete.IsCurrentHistoryRow)
            {
                commandResult = CommandResult.Failure(goal, new ValidationResults(), goalIsNotCurrentHistoryRow);
            }
            else
            {
                // The goal utility is built with a null user, unlike the one in SaveGoal.
                var goalHistoryUtilty =
                    new cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.GoalHistoryUtility(goal.PatientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext, null);

                userIsAdmin = goalHistoryUtilty.CanModifyHistory(itemToDelete);

                if (!userIsAdmin && string.IsNullOrEmpty(reason))
                {
                    commandResult = CommandResult.Failure(goal, new ValidationResults(), cannotDeleteGoalWithoutReason);
                }
                else
                {
                    objectContext.FetchEntityList("LoadCarePlanGoalHistory",
                                                  new object[]
                                                      {
                                                          "@patientCarePlanUid", goal.PatientCarePlanUid,
                                                          "@groupingUid", itemToDelete.GroupingUid
                                                      });

                    bool isSameDay = false;

                    var groupingItemFactory = new PatientCP_GoalHistoryFactory(objectContext);
                    // The grouping's keyed row supplies the ActiveDate for the same-day test.
                    var groupingItemCurrentHistory = groupingItemFactory.FindFirst("PatientCP_GoalHistoryUid = {0}",
                                                                    itemToDelete.GroupingUid);

                    if (goalHistoryUtilty.SameDay(groupingItemCurrentHistory.ActiveDate, DateTime.Now))
                    {
                        isSameDay = true;
                    }

                    // Only a user who may modify history, deleting a goal group that became active
                    // today, gets the stored-procedure delete.
                    if (userIsAdmin && isSameDay)
                    {
                        // The patient and plan ids come from itemToDelete, and the history uid
                        // from the caller's argument.
                        int resultCode = goalHistoryUtilty.DeleteCarePlanGoalHistoryFromDb(itemToDelete.PatientCP_CarePlan.PatientUid,
                                                                                           itemToDelete.PatientCP_CarePlanUid,
                                                                                           patientGoalHistoryUid,
                                                                                           itemToDelete.GroupingUid,
                                                                                           dbContextProvider.DBContext.ConnectString);

                        if (resultCode > 0)
                        {
                            // wrong user type or no reason for delete, return error message
                            string errorMessage = GetDeleteMessageFromReturnCode(resultCode, "a Goal");
                            commandResult = CommandResult.Failure(goal, new ValidationResults(), errorMessage);
                            return commandResult;
                        }
                    }
                    else
                    {
                        // Every other case marks the goal deleted with the reason and keeps the
                        // row.
                        goalHistoryUtilty.MarkAsDeleted(itemToDelete, reason);
                    }

                    if (itemToDelete.RowState != DataRowState.Unchanged)
                    {
                        objectContext.SaveChanges(true, 30);
                    }

                    var updatedItem = new GoalDto();
                    updatedItem.Name = "Row has been deleted.";
                    // The placeholder name is replaced by the mapped goal when the row still
                    // exists in the context.
                    if (itemToDelete.RowState != DataRowState.Deleted && itemToDelete.RowState != DataRowState.Detached)
                    {
                        updatedItem = itemToDelete.Map<GoalDto>(goalHistoryUtilty.Param(), today.Param(),
                                                                            false.Param());
                    }


                    commandResult = CommandResult.Success(updatedItem);
                }
            }

            return commandResult;
        }

        /// <summary>
        /// Deletes an intervention history row, following the same steps as DeleteHealthConcern and
        /// DeleteGoal with the intervention utility, tables and messages.
        /// </summary>
        public CommandResult<InterventionDto> DeleteIntervention(IAppServerDbContext dbContextProvider, ObjectContext objectContext, Guid patientInterventionHistoryUid, 
            InterventionDto intervention, Guid useruid)
        {
            CommandResult<InterventionDto> commandResult = null;
            bool userIsAdmin = false;
            string reason = intervention.ReasonForDelete;
            DateTime today = NeoDate.Today;
            if (intervention.VisitDate.HasValue)
            {
                if ( intervention.VisitDate.HasValue )
                {
                    today = intervention.VisitDate.Value;
                }
            }

            var itemToDelete =
                (PatientCP_InterventionHistory)
                objectContext.GetObjectFromTable("PatientCP_InterventionHistory", patientInterventionHistoryUid);
            if (itemToDelete == null)
            {
                commandResult = CommandResult.Failure(intervention, new ValidationResults(),  interventionNotFound);
            }
            else if (itemToDelete.IsDelete)
            {
                commandResult = CommandResult.Failure(intervention, new ValidationResults(),
                                            interventionAlreadyMarkedDeleted);

            }
            else if (!itemToDelete.IsCurrentHistoryRow)
            {
                commandResult = CommandResult.Failure(intervention, new ValidationResults(), interventionIsNotCurrentHistoryRow);
            }
            else
            {
                // The intervention utility is built without a user argument.
                var interventionHistoryUtilty =
                    new cyviRix.Prm.BusinessObject.NonEntityObjects.History.CarePlan.InterventionHistoryUtility(intervention.PatientCarePlanUid, "PatientCP_CarePlanUid", today, objectContext);

                userIsAdmin = interventionHistoryUtilty.CanModifyHistory(itemToDelete);

                if (!userIsAdmin && string.IsNullOrEmpty(reason))
                {
                    commandResult = CommandResult.Failure(intervention, new ValidationResults(), cannotDeleteInterventionWithoutReason);
                }
                else
                {
                    objectContext.FetchEntityList("LoadCarePlanInterventionHistory",
                                                  new object[]
                                                      {
                                                          "@patientCarePlanUid", intervention.PatientCarePlanUid,
                                                          "@groupingUid", itemToDelete.GroupingUid
                                                      });

                    bool isSameDay = false;

                    var groupingItemFactory = new PatientCP_InterventionHistoryFactory(objectContext);
                    var groupingItemCurrentHistory = groupingItemFactory.FindFirst("PatientCP_InterventionHistoryUid = {0}",
                                                                    itemToDelete.GroupingUid);

                    if (interventionHistoryUtilty.SameDay(groupingItemCurrentHistory.ActiveDate, DateTime.Now))
                    {
                        isSameDay = true;
                    }

                    if (userIsAdmin && isSameDay)
                    {
                        // All four ids passed to the procedure here are read from the intervention
                        // DTO, not from itemToDelete.
                        int resultCode = interventionHistoryUtilty.DeleteCarePlanInterventionHistoryFromDb(intervention.PatientUid,
                                                                                           intervention.PatientCarePlanUid,
                                                                                           intervention.PatientInterventionHistoryUid,
                                                                                           intervention.GroupingUid,
                                                                                           dbContextProvider.DBContext.ConnectString);
                        if (resultCode > 0)
                        {
                            // wrong user type or no reason for delete, return error message
                            string errorMessage = GetDeleteMessageFromReturnCode(resultCode, "an Intervention");
                            commandResult = CommandResult.Failure(intervention, new ValidationResults(), errorMessage);
                            return commandResult;
                        }
                    }
                    else
                    {
                        // Every case other than an allowed same-day delete marks the intervention
                        // deleted with the reason.
                        interventionHistoryUtilty.MarkAsDeleted(itemToDelete, reason);
                    }

                    if (itemToDelete.RowState != DataRowState.Unchanged)
                    {
                        objectContext.SaveChanges(true, 30);
                    }
                    var updatedItem = new InterventionDto();
                    updatedItem.Description = "Row has been deleted.";
                    // An intervention that still exists in the context is mapped back; otherwise
                    // the Description holds the placeholder text.
                    if (itemToDelete.RowState != DataRowState.Deleted && itemToDelete.RowState != DataRowState.Detached)
                    {
                        updatedItem = itemToDelete.Map<InterventionDto>(interventionHistoryUtilty.Param(), today.Param(),
                                                                            false.Param());
                    }

                    commandResult = CommandResult.Success(updatedItem);
                }
            }

            return commandResult;
        }

		/// <summary>
		/// Links a goal history row to an intervention history row and saves the link at once. It
		/// fails when either id is empty or when the pair is already linked, so there is at most
		/// one link per pair.
		/// </summary>
		public CommandResult<object> CreateGoalInterventionRelation(ObjectContext objectContext, Guid PatientCP_GoalHistoryUid, Guid PatientCP_InterventionHistoryUid)
		{
			CommandResult returnResult = CommandResult.Success();
			// check parameters
			if (PatientCP_GoalHistoryUid == Guid.Empty || PatientCP_InterventionHistoryUid == Guid.Empty)
			{
				// An empty goal or intervention uid fails before any lookup.
				returnResult = CommandResult.Failure(goalInterventionMissingIds);
			}
			else
			{
				// check for existing relationship
				var factory = new RelPatientCP_Goal_PatientCP_InterventionFactory(objectContext);
				// Looks for an existing link with both uids matching; a match fails instead of
				// adding a duplicate.
				if (factory.FindFirst("PatientCP_GoalHistoryUid = {0} AND PatientCP_InterventionHistoryUid = {1}",
									  PatientCP_GoalHistoryUid, PatientCP_InterventionHistoryUid) != null)
				{
					returnResult = CommandResult.Failure(goalInterventionAlreadyPresent);
				}
				else
				{
					// The new link row carries only the two uids and is written by the SaveChanges
					// below.
					var newRelationship = factory.CreateObject();
					newRelationship.PatientCP_GoalHistoryUid = PatientCP_GoalHistoryUid;
					newRelationship.PatientCP_InterventionHistoryUid = PatientCP_InterventionHistoryUid;

					objectContext.SaveChanges( true, 30 );
				}
			}
			return returnResult;
		}

		/// <summary>
		/// Removes the link between a goal history row and an intervention history row, saving at
		/// once. It fails when either id is empty or when no such link exists.
		/// </summary>
		public CommandResult<object> DeleteGoalInterventionRelation(ObjectContext objectContext, Guid PatientCP_GoalHistoryUid, Guid PatientCP_InterventionHistoryUid)
		{
			CommandResult returnResult = CommandResult.Success();
			// check parameters
			if (PatientCP_GoalHistoryUid == Guid.Empty || PatientCP_InterventionHistoryUid == Guid.Empty)
			{
				returnResult = CommandResult.Failure(goalInterventionMissingIds);
			}
			else
			{
				// check for existing relationship
				var factory = new RelPatientCP_Goal_PatientCP_InterventionFactory(objectContext);
				// The link must match both uids. The same pair in the reverse order is not looked
				// for.
				var item =
					factory.FindFirst(
						"PatientCP_GoalHistoryUid = {0} AND PatientCP_InterventionHistoryUid = {1}", PatientCP_GoalHistoryUid,
						PatientCP_InterventionHistoryUid);
				if (item == null)
				{
					returnResult = CommandResult.Failure(goalInterventionNotFound);
				}
				else
				{
					// The deletion is written at once through SaveChanges.
					item.Delete();
					objectContext.SaveChanges( true, 30 );
				}
			}
			return returnResult;
		}

        /// <summary>
        /// Searches ListCP_Goal by name and returns matches sorted case-insensitively. Searches
        /// shorter than two characters return an empty list; visitUid is not used.
        /// </summary>
        public IEnumerable<SearchResultGoalDto> SearchListGoal(ObjectContext objectContext, string search, int top, bool contains, Guid? visitUid = null)
        {
            var resultList = new List<SearchResultGoalDto> { };
            if (!string.IsNullOrEmpty(search) && search.Length > 1)
            {
                if (contains)
                {
                    search = "%" + search + "%";
                }
                else
                {
                    search = search + "%";
                }
                // Loads goal list rows for the pattern, limited to top, into objectContext before
                // the query below.
                objectContext.FetchEntityList("LoadSearchGoalList",
                    new object[]
                    {
                        "@search",
                        search,
                        "@top",
                        top
                    });
                // The query applies the same LIKE pattern to Name with no fetch limit, so the
                // number of results depends on what the load returned and on what the context
                // holds.
                FetchSpecification fetchSpec = new FetchSpecification(typeof(ListCP_Goal));
                DynamicQualifier dq = new DynamicQualifier();
                dq.AppendCondition("Name", DynamicQualifier.ComparisonType.Like, search);
                fetchSpec.Qualifier = dq.Qualifer;
                var data = objectContext.GetObjects<ListCP_Goal>(fetchSpec);
                // Sorting after the fetch makes "apple" and "Apricot" order by letters alone,
                // regardless of case.
                data.Sort("Name", SortDirection.AscendingCaseInsensitive);
                foreach (var item in data)
                {
                    resultList.Add(item.Map<SearchResultGoalDto>());
                }
            }
            return resultList;
        }

        /// <summary>
        /// Searches health concern candidates by name across up to four list tables and returns
        /// them in one list, each result carrying its table name and row id. The list holds at most
        /// top entries. visitUid is not used.
        /// </summary>
        public IEnumerable<SearchResultHealthConcernDto> SearchListHealthConcern(ObjectContext objectContext, string search, int top, bool contains, Guid? visitUid = null)
        {
            var resultList = new List<SearchResultHealthConcernDto> { };
            if (!string.IsNullOrEmpty(search) && search.Length > 1)
            {
                if (contains)
                {
                    search = "%" + search + "%";
                }
                else
                {
                    search = search + "%";
                }
                // One LIKE condition on Name, built from the pattern ("%ab%" or "ab%"), is reused
                // for every table searched.
                DynamicQualifier dq = new DynamicQualifier();
                // ListCP_HealthConcern is always searched. ListDisease is searched next;
                // ListAnswer only when the disease count is 0, and ListQuestion only when the
                // answer count is 0. Because the list is shared, a full list after the concern
                // pass makes the disease call return top at once, so the later tables are skipped.
                dq.AppendCondition("Name", DynamicQualifier.ComparisonType.Like, search);

                // look in health concern
                FoundHealthConcernListItems<ListCP_HealthConcern>(objectContext, dq, top, resultList);

                // look in disease
                if (FoundHealthConcernListItems<ListDisease>(objectContext, dq, top, resultList) == 0)
                {
                    // look in answer
                    if (FoundHealthConcernListItems<ListAnswer>(objectContext, dq, top, resultList) == 0)
                    {
                        // look in question
                        FoundHealthConcernListItems<ListQuestion>(objectContext, dq, top, resultList);
                    }
                }
            }
            // Short searches return the empty list created at the start.
            return resultList;
        }

        /// <summary>
        /// Searches providers, users and patient contacts by name and returns person DTOs, each
        /// mapped with a care plan relationship built for that person. With no kind flag set, it
        /// searches providers, then users only if no provider matched, then contacts only if
        /// nothing matched so far. Each fetch is limited to top rows.
        /// </summary>
        public IEnumerable<SearchResultPersonDto> SearchPerson(ObjectContext objectContext, string search, int top, bool contains, Guid? patientUid = null, bool searchProvider = false, bool searchPatientContact = false, bool searchUser = false)
        {
            List<SearchResultPersonDto> resultList = new List<SearchResultPersonDto>();
            if (!string.IsNullOrEmpty(search) && search.Length > 1)
            {
                string lastName = string.Empty;
                string firstName = string.Empty;
                bool providerSearch = false;
                bool userSearch = false;
                bool patientContactSearch = false;

                // default search whether provider, user, or contact
                const bool defaultSearch = true;
                // defaultSearch is a constant true, so the case guard alone decides: with no kind
                // requested, all three kinds are enabled; otherwise each kind follows its own
                // flag.
                switch ( defaultSearch )
                {
                    case true when ( !searchProvider && !searchUser && !searchPatientContact ):
                        providerSearch = true;
                        userSearch = true;
                        patientContactSearch = true;
                        break;
                    default:
                        providerSearch = searchProvider;
                        userSearch = searchUser;
                        patientContactSearch = searchPatientContact;
                        break;
                }

                FetchSpecification fetchSpecP = new FetchSpecification(typeof(ViewProvider));
                FetchSpecification fetchSpecC = new FetchSpecification(typeof(ViewPersonContact));
                FetchSpecification fetchSpecU = new FetchSpecification(typeof(ViewFindUser));

                fetchSpecP.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastName", SortDirection.Ascending) };
                fetchSpecC.SortOrderings = new PropertyComparer[] { new PropertyComparer("FullName", SortDirection.Ascending) };
                fetchSpecU.SortOrderings = new PropertyComparer[] { new PropertyComparer("LastName", SortDirection.Ascending) };

                // Each of the three fetches is limited to top rows on its own, so the default path
                // can return up to top rows from whichever single kind matched.
                fetchSpecP.FetchLimit = top;
                fetchSpecC.FetchLimit = top;
                fetchSpecU.FetchLimit = top;


                // Separate qualifiers are kept for providers (dq), patient contacts (dqpc) and
                // users (dqu), because their views filter on different columns.
                DynamicQualifier dq = new DynamicQualifier();
                DynamicQualifier dqpc = new DynamicQualifier();
                DynamicQualifier dqu = new DynamicQualifier();

                // A comma splits the search into last and first name. "Smith, John" gives lastName
                // "Smith" and firstName "John".
                if (search.Split(new char[] { ','}).Length > 1)
                {
                    var namePieces = search.Split(new Char[] { ','});

                    // Only exactly two pieces are used. "a,b,c" leaves both names empty, so no
                    // conditions are appended to any qualifier.
                    if (namePieces != null && namePieces.Length == 2)
                    {
                        lastName = namePieces[0].Trim();
                        firstName = namePieces[1].Trim();
                    }
                }
                else
                {
                    // Without a comma, the whole search text is treated as a last name.
                    lastName = search;
                }

                // Qualifiers are built for both modes. With contains false, names are matched as
                // prefixes instead of anywhere in the text.
                string leading = contains ? "%" : string.Empty;
                {
                    // With both names set, providers and users are matched on LastName and
                    // FirstName. With contains false, "Smith, Jo" matches last names starting with
                    // "Smith" and first names starting with "Jo".
                    if (!string.IsNullOrEmpty(lastName) && !string.IsNullOrEmpty(firstName))
                    {
                        if ( providerSearch ) 
                        {
                            dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                            dq.AppendCondition("LastName", DynamicQualifier.ComparisonType.Like, leading + lastName + "%");
                            dq.AppendCondition("FirstName", DynamicQualifier.ComparisonType.Like, leading + firstName + "%");
                            // Provider rows also need a PersonUid and must be active. Inactive
                            // providers are left out.
                            dq.AppendCondition("PersonUid", DynamicQualifier.ComparisonType.IsNotNull, null);
                            dq.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EqualTo, false);
                            dq.EndGroupCondition();
                        }

                        if ( patientContactSearch ) 
                        {

                            dqpc.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                            // Contacts are matched on FullName in "Last, First" form, so "Smith,
                            // John" with contains false becomes "Smith, John%".
                            dqpc.AppendCondition("FullName", DynamicQualifier.ComparisonType.Like, leading + lastName + ", " + firstName + "%");
                            // Contacts are limited to rows whose PersonUid equals patientUid. A
                            // null patientUid is compared as given.
                            dqpc.AppendCondition("PersonUid", DynamicQualifier.ComparisonType.EqualTo, patientUid);
                            dqpc.EndGroupCondition();
                        }

                        if ( userSearch ) 
                        {

                            dqu.BeginGroupCondition( DynamicQualifier.ConjunctorType.And );
                            dqu.AppendCondition( "LastName", DynamicQualifier.ComparisonType.Like, leading + lastName + "%" );
                            dqu.AppendCondition( "FirstName", DynamicQualifier.ComparisonType.Like, leading + firstName + "%" );
                            dqu.AppendCondition( "Inactive", DynamicQualifier.ComparisonType.EqualTo, false );
                            dqu.EndGroupCondition();
                        }
                    }
                    else if (lastName.Length > 0 && firstName.Length == 0)
                    {
                        // With only a last name, providers match on LastName and must be active;
                        // unlike the two-name case, PersonUid is not checked.
                        if ( providerSearch )
                        {
                            dq.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                            dq.AppendCondition("LastName", DynamicQualifier.ComparisonType.Like, leading + lastName + "%");
                            dq.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EqualTo, false);
                            dq.EndGroupCondition();
                        }

                        // Contacts with only a last name match FullName by prefix, still limited
                        // to patientUid.
                        if ( patientContactSearch )
                        {
                            dqpc.BeginGroupCondition(DynamicQualifier.ConjunctorType.And);
                            dqpc.AppendCondition("PersonUid", DynamicQualifier.ComparisonType.EqualTo, patientUid);
                            dqpc.AppendCondition("FullName", DynamicQualifier.ComparisonType.Like, leading + lastName + "%");
                            dqpc.EndGroupCondition();
                        }

                        if ( userSearch )
                        {
                            dqu.BeginGroupCondition( DynamicQualifier.ConjunctorType.And );
                            dqu.AppendCondition( "LastName", DynamicQualifier.ComparisonType.Like, leading + lastName + "%" );
                            dqu.AppendCondition( "Inactive", DynamicQualifier.ComparisonType.EqualTo, false );
                            dqu.EndGroupCondition();
                        }
                    }
                }

                // Empty lists are assigned first and replaced only for the kinds that are actually
                // fetched.
                IEntityObjectList dataU = new EntityObjectList<ViewFindUser>()as IEntityObjectList;
                IEntityObjectList dataP = new EntityObjectList<ViewProvider>();
                IEntityObjectList dataC = new EntityObjectList<ViewPersonContact>();

                var defaulkt = true;
                // defaulkt is always true, so the case guard chooses between the cascading search
                // of all kinds and the single-kind search in default.
                switch ( defaulkt )
                {
                    // search all: providers first, then users, then contacts
                    case true when ( !searchProvider && !searchUser && !searchPatientContact ):
                        {
                            // Providers are fetched with dq, and each view row is looked up as a
                            // full provider by its PersonUid so its Person can be mapped.
                            fetchSpecP.Qualifier = dq.Qualifer;
                            var factoryP = new ProviderFactory(objectContext);
                            dataP = objectContext.GetObjects<ViewProvider>(fetchSpecP);
                            for (int i = 0; i < dataP.Count; i++)
                            {
                                var prov = factoryP.FindObject(((ViewProvider)dataP[i]).PersonUid);

                                // The relationship is built with the provider's PersonUid in the
                                // second position and nulls in the others; users and contacts fill
                                // different positions.
                                var relationship = new cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan.CarePlanPatientRelationship(objectContext,
                                    null, prov.PersonUid, null);

                                var result = prov.Person.Map<SearchResultPersonDto>(relationship.Param());

                                resultList.Add(result);
                            }
                            // Users are searched only when no provider matched, so results never
                            // mix providers and users on this path.
                            if (resultList.Count == 0)
                            {
                                fetchSpecU.Qualifier = dqu.Qualifer;
                                dataU = objectContext.GetObjects<ViewFindUser>(fetchSpecU);

                                foreach (ViewFindUser user in dataU)
                                {
                                    var userObject = new UserPRMFactory(objectContext).FindObject(user.PersonUid);
                                    var relationship = new cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan.CarePlanPatientRelationship(objectContext,
                                                                                                                 null, null, userObject.PersonUid);

                                    var result = userObject.Person.Map<SearchResultPersonDto>(relationship.Param());
                                    resultList.Add(result);
                                }
                            }

                            // Contacts are searched only when neither providers nor users matched.
                            if (resultList.Count == 0)
                            {
                                fetchSpecC.Qualifier = dqpc.Qualifer;
                                dataC = objectContext.GetObjects<ViewPersonContact>(fetchSpecC);

                                var contactFactory = new PersonContactFactory(objectContext);
                                for (int i = 0; i < dataC.Count; i++)
                                {
                                    var contact = contactFactory.FindObject(((ViewPersonContact)dataC[i]).PersonContactUid);

                                    var relationship = new cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan.CarePlanPatientRelationship(objectContext,
                                                                                                                 contact.PersonContactUid, null, null);

                                    // Contacts are mapped from their ContactPerson, keyed by
                                    // PersonContactUid, rather than from a Person found by
                                    // PersonUid.
                                    var result = contact.ContactPerson.Map<SearchResultPersonDto>(relationship.Param());
                                    resultList.Add(result);
                                }

                            }
                            break;
                        }
                    // search only the requested kind
                    default:
                        // Only one kind is searched here, chosen in order provider, then contact,
                        // then user. When several flags are set, only the first of those is
                        // searched.
                        if (providerSearch)
                        {
                            fetchSpecP.Qualifier = dq.Qualifer;
                            var factoryP = new ProviderFactory(objectContext);
                            dataP = objectContext.GetObjects<ViewProvider>(fetchSpecP);
                            for (int i = 0; i < dataP.Count; i++)
                            {
                                var prov = factoryP.FindObject(((ViewProvider)dataP[i]).PersonUid);

                                var relationship = new cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan.CarePlanPatientRelationship(objectContext,
                                    null, prov.PersonUid, null);

                                var result = prov.Person.Map<SearchResultPersonDto>(relationship.Param());

                                resultList.Add(result);

                            }
                        }
                        else if (searchPatientContact)
                        {
                            // The contact branch tests the searchPatientContact argument directly,
                            // and uses dqpc, which was built only when patientContactSearch was
                            // true.
                            fetchSpecC.Qualifier = dqpc.Qualifer;
                            dataC = objectContext.GetObjects<ViewPersonContact>(fetchSpecC);

                            var contactFactory = new PersonContactFactory(objectContext);
                            for (int i = 0; i < dataC.Count; i++)
                            {
                                var contact = contactFactory.FindObject(((ViewPersonContact)dataC[i]).PersonContactUid);

                                var relationship = new cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan.CarePlanPatientRelationship(objectContext,
                                    contact.PersonContactUid, null, null);

                                var result = contact.ContactPerson.Map<SearchResultPersonDto>(relationship.Param());
                                resultList.Add(result);
                            }
                        }
                        else if (searchUser)
                        {
                            // The user branch runs only when neither the provider nor the contact
                            // flag is set.
                            fetchSpecU.Qualifier = dqu.Qualifer;
                            dataU = objectContext.GetObjects<ViewFindUser>(fetchSpecU);

                            var factoryU = new UserPRMFactory(objectContext);
                            for (int i = 0; i < dataU.Count; i++)
                            {
                                var user = factoryU.FindObject(((ViewFindUser)dataU[i]).PersonUid);

                                var relationship = new cyviRix.Prm.BusinessObject.NonEntityObjects.CarePlan.CarePlanPatientRelationship(objectContext,
                                    null, null, user.PersonUid);

                                var result = user.Person.Map<SearchResultPersonDto>(relationship.Param());
                                resultList.Add(result);
                            }
                        }

                        break;
                }

            }
            // Searches shorter than two characters return an empty list.
            return resultList;

        }

        /// <summary>
        /// Searches ListCP_CarePlan by name and returns each matching plan with the goals linked to
        /// it, sorted case-insensitively. At most top plans are returned, and searches shorter than
        /// two characters return an empty list.
        /// </summary>
        public IEnumerable<SearchResultCarePlanDto> SearchListCarePlan(ObjectContext objectContext, string search, int top, bool contains)
        {
            var resultList = new List<SearchResultCarePlanDto>();
            if (!string.IsNullOrEmpty(search) && search.Length > 1)
            {
                if (contains)
                {
                    search = "%" + search + "%";
                }
                else
                {
                    search = search + "%";
                }

                FetchSpecification fetchSpec = new FetchSpecification(typeof(ListCP_CarePlan));
                // The fetch limit is applied in the query, so only the first top rows by Name are
                // read before the in-memory sort.
                fetchSpec.FetchLimit = top;
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("Name", SortDirection.Ascending) };
                DynamicQualifier dq = new DynamicQualifier();
                dq.AppendCondition("Name", DynamicQualifier.ComparisonType.Like, search);
                fetchSpec.Qualifier = dq.Qualifer;
                var data = objectContext.GetObjects<ListCP_CarePlan>(fetchSpec);
                // The fetch orders by Name, and this case-insensitive sort then sets the final
                // order, for example "apple" before "Banana".
                data.Sort("Name", SortDirection.AscendingCaseInsensitive);
                for (int i = 0; i < data.Count; i++)
                {
                    var carePlanDto = ((ListCP_CarePlan)data[i]).Map<SearchResultCarePlanDto>();
                    var goals = new List<SearchResultGoalDto>();
                    // Each plan's linked goals are read through its relation rows and mapped one
                    // by one, in the order the relation returns them.
                    for (int j = 0; j < ((ListCP_CarePlan)data[i]).RelCP_CarePlan_CP_GoalCP_CarePlan.Count; j++)
                    {
                        goals.Add(((ListCP_CarePlan)data[i]).RelCP_CarePlan_CP_GoalCP_CarePlan[j].CP_Goal.Map<SearchResultGoalDto>());
                    }
                    carePlanDto.Goals = goals;

                    resultList.Add(carePlanDto);
                }
            }
            return resultList;
        }

        /// <summary>
        /// Returns the patient's most recent observation items whose name matches search, read
        /// through a named database command whose scalar result holds DTO elements. Searches
        /// shorter than two characters return an empty list.
        /// </summary>
        public IEnumerable<SearchResultPatientObservationDto> SearchListPatientObservationItem(ObjectContext objectContext, Guid patientUid, string search, int top, bool contains)
        {
            List<SearchResultPatientObservationDto> resultList = new List<SearchResultPatientObservationDto>();
            if (!string.IsNullOrEmpty(search) && search.Length > 1)
            {
                if (contains)
                {
                    search = "%" + search + "%";
                }
                else
                {
                    search = search + "%";
                }
                // The command takes the patient, the LIKE pattern and the top count.
                DbObjectContextCommand command = new DbObjectContextCommand( "GetMostRecentPatientObservationItemsByName" );
                command.AddParameter( "@PatientUid", patientUid );
                command.AddParameter( "@ObservationText", search );
                command.AddParameter( "@top", top );
                // The command returns one string of element fragments; a null or non-string result
                // gives null here.
                string jsonresult = objectContext.ExecuteScalar( command ) as string;

                string rootName = "ArrayOfSearchResultPatientObservationDto";
                // The fragments are wrapped in one root element so XDocument.Parse gets a single
                // root. A null result concatenates as an empty string and parses to a root with no
                // children.
                XDocument xdoc = XDocument.Parse( "<" + rootName + ">" + jsonresult + "</" + rootName + ">" );
                resultList = DeserializeParams<SearchResultPatientObservationDto>( xdoc );
                // The associated value and perform date are set from the most recent ones for
                // every item.
                resultList.ForEach( x =>
                 {
                     x.AssociatedValue = x.MostRecentValue;
                     x.AssociatedPerformDate = x.MostRecentPerformDate;
                     if ( string.IsNullOrEmpty( x.UnitOfMeasure ) )
                     {
                         // A missing unit of measure is filled in from the observation item list
                         // by the item's uid.
                         x.UnitOfMeasure = ListObservationItem.GetUnitOfMeasure( x.ObservationItemUid );
                     }
                 } );
            }
            return resultList;
        }

        /// <summary>
        /// Returns the patient's most recent observation items recorded since a number of days
        /// before now, read and post-processed the same way as SearchListPatientObservationItem.
        /// </summary>
        public IEnumerable<SearchResultPatientObservationDto> PatientListObservationItem(ObjectContext objectContext, Guid patientUid, int days)
        {
            var resultList = new List<SearchResultPatientObservationDto> { };

            DbObjectContextCommand command = new DbObjectContextCommand("GetMostRecentPatientObservationItemsByDate");
            command.AddParameter("@PatientUid", patientUid);
            // A days value of -1 or less uses SqlDateTime.MinValue, so all dates qualify. For
            // example, days = 30 gives the UTC time 30 days before now. 0 gives the current UTC
            // time.
            command.AddParameter("@FromDate", days <= -1 ?  SqlDateTime.MinValue.Value : DateTime.UtcNow.AddDays(-1 * days));
            string jsonresult = objectContext.ExecuteScalar(command) as string;

            string rootName = "ArrayOfSearchResultPatientObservationDto";
            // As in the name search, the returned fragments are wrapped in one root before
            // parsing.
            XDocument xdoc = XDocument.Parse("<" + rootName + ">" + jsonresult + "</" + rootName + ">");
            resultList = DeserializeParams<SearchResultPatientObservationDto>(xdoc);
            resultList.ForEach(x =>
            {
                x.AssociatedValue = x.MostRecentValue;
                x.AssociatedPerformDate = x.MostRecentPerformDate;
                if (string.IsNullOrEmpty(x.UnitOfMeasure))
                {
                    x.UnitOfMeasure = ListObservationItem.GetUnitOfMeasure(x.ObservationItemUid);
                }
            });
            return resultList;
        }

        /// <summary>
        /// Returns the goal operators from ListMisc rows of type CarePlanGoalOperator, ordered by
        /// DisplayOrder, each Val parsed into the operator enum.
        /// </summary>
        public IEnumerable<GoalOperatorDto> GetCarePlanGoalOperator(ObjectContext objectContext)
        {
            var resultList = new List<GoalOperatorDto>();
            FetchSpecification fetchSpec = new FetchSpecification(typeof(ListMisc));
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder", SortDirection.Ascending) };
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("ListType", DynamicQualifier.ComparisonType.EqualTo, "CarePlanGoalOperator");
            fetchSpec.Qualifier = dq.Qualifer;
            var data = objectContext.GetObjects<ListMisc>(fetchSpec);

            for (int i = 0; i < data.Count; i++)
            {
                var operatorDto = new GoalOperatorDto() { Name = data[i].Name };
                Int16 id = 0;
                // Val is parsed as a 16-bit integer. "2" becomes 2, while "x", an empty value or
                // "70000" becomes 0.
                if (!Int16.TryParse(data[i].Val, out id))
                {
                    id = 0; // default
                }
                // The parsed number is cast straight to the enum, so a number with no named member
                // still produces an operator value.
                operatorDto.Id = (PatientCP_GoalHistoryBase.Operators)id;

                resultList.Add(operatorDto);
            }
            return resultList;
        }

        /// <summary>
        /// Returns the care plan item statuses from ListMisc rows of type CareplanItemStatus,
        /// ordered by DisplayOrder, using each row's MiscUid as the StatusId.
        /// </summary>
        public IEnumerable<CareplanItemStatusDto> GetCarePlanStatusList(ObjectContext objectContext)
        {
            var resultList = new List<CareplanItemStatusDto>();
            FetchSpecification fetchSpec = new FetchSpecification(typeof(ListMisc));
            fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("DisplayOrder", SortDirection.Ascending) };
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendCondition("ListType", DynamicQualifier.ComparisonType.EqualTo, "CareplanItemStatus");
            fetchSpec.Qualifier = dq.Qualifer;
            var data = objectContext.GetObjects<ListMisc>(fetchSpec);
            // The rows are copied to a list first, and each becomes a status DTO in the fetched
            // order.
            data.ToList().ForEach(x =>
          {
              var status = new CareplanItemStatusDto()
              {
                  StatusId = x.MiscUid,
                  Name = x.Name
              };
              resultList.Add(status);

          });
            return resultList;
        }

        // positive integer = # found
        // 0 = not found
        protected int FoundHealthConcernListItems<T>(ObjectContext objectContext, DynamicQualifier qualifier, int top = 100, List<SearchResultHealthConcernDto> resultList = null) where T : IEntityObject
        {
            // Searches one list table T with the given qualifier and appends the matches to
            // resultList, up to top entries in all. Without a resultList, it only counts the
            // fetched rows.
            int foundCount = 0;
            // The entity map supplies the table name and the primary key column, so one method can
            // serve every list table.
            var map = ObjectContext.EntityMapFactory.GetMap(typeof(T));
            using ( new ObjectContextUnloadType( objectContext, map.ObjectType ) )
            {
                FetchSpecification fetchSpec = new FetchSpecification(map);

                // The fetch is limited to top rows of this table and ordered by Name.
                fetchSpec.FetchLimit = top;
                fetchSpec.SortOrderings = new PropertyComparer[] { new PropertyComparer("Name", SortDirection.Ascending) };
                fetchSpec.Qualifier = qualifier.Qualifer;
                var dataResult = objectContext.GetObjects(fetchSpec);
                if (dataResult != null)
                {
                    // A case-insensitive re-sort sets the order in which rows are appended.
                    dataResult.Sort("Name", SortDirection.AscendingCaseInsensitive);
                    foundCount = dataResult.Count;
                    if (resultList != null)
                    {
                        for (int i = 0; i < dataResult.Count; i++)
                        {
                            // Name and id are read by property name, so every T passed in must
                            // have a Name column. TableId takes the value of the table's primary
                            // key.
                            var result = new SearchResultHealthConcernDto
                                             {
                                                 Name = (string)dataResult[i].GetProperty("Name"),
                                                 TableName = map.TableName,
                                                 TableId = (Guid)dataResult[i].GetProperty(map.PrimaryKeyColumn)
                                             };
                            // Only ListCP_HealthConcern rows carry IsRisk; results from other
                            // tables keep the DTO's default.
                            if (map.TableName == "ListCP_HealthConcern")
                            {
                                result.IsRisk = ((ListCP_HealthConcern)dataResult[i]).IsRisk;
                            }
                            resultList.Add(result);

                            // The cap applies to the whole shared list. With top 10 and 4 entries
                            // already present, this returns 10 after adding 6 rows of this table.
                            if (resultList.Count >= top)
                            {
                                return resultList.Count;
                            }
                        }
                    }
                }
            }

            // Without an early return, the count of fetched rows is returned, even when resultList
            // is null and nothing was appended.
            return foundCount;
        }

        /// <summary>
        /// Returns the row in list table T whose Name equals name exactly, creating it with a new
        /// Guid key when the context has none. A created row is not saved here; callers see it as
        /// new through RowState Added.
        /// </summary>
        protected T AddToListTable<T>(string name, ObjectContext objectContext) where T : class, IEntityObject
        {
            Guid uid = Guid.Empty;
            var map = ObjectContext.EntityMapFactory.GetMap(typeof(T));
            T item = null;
            using ( new ObjectContextUnloadType( objectContext, map.ObjectType ) )
            {
                FetchSpecification fetchSpec = new FetchSpecification(map);
                var dqHC = new DynamicQualifier();
                // The name must match exactly; a near match does not count.
                dqHC.AppendCondition("Name", DynamicQualifier.ComparisonType.EqualTo, name);
                fetchSpec.Qualifier = dqHC.Qualifer;

                // LocalOnly restricts the lookup to rows already in objectContext, so a row that
                // exists only in the database is not seen, and a new row is created instead.
                item = objectContext.GetObject(fetchSpec, GetObjectsRules.LocalOnly) as T;
                if ( item != null )
                {
                    uid = item.GetProperty<Guid>( map.PrimaryKeyColumn );
                }

                else
                {
                    // A new row gets a freshly generated Guid key and only its Name set. The
                    // caller fills any other columns.
                    uid = Guid.NewGuid();

                    item = objectContext.CreateObject<T>( map.ObjectType, uid );
                    item.SetProperty( "Name", name );
                }
            }
            return item;
        }

        /// <summary>
        /// Writes one audit line of the form "Care Plan: (name) message" for the patient. Nothing
        /// is written when auditService is null.
        /// </summary>
        protected void audit(IWebApiAuditService auditService, string carePlanName, string auditMessage, string auditType, Guid patientUid)
        {
            if (auditService != null)
            {
                // For example, plan "Diabetes" with message "Saved care plan" gives "Care Plan:
                // (Diabetes) Saved care plan".
                auditService.WriteAudit(string.Format("Care Plan: ({0})", carePlanName) + " " + auditMessage, auditType,
                                        patientUid);
            }
        }

        /// <summary>
        /// Builds the default time frame used in place of a missing one, with the default time
        /// frame id and empty answer, value and date.
        /// </summary>
        protected TimeFrameTypeDto CreateEmptyTimeFrameTypeDto()
        {
            return new TimeFrameTypeDto { Id = SystemGuid.TimeFrame_Default, Answer = string.Empty, Value = string.Empty, Date = string.Empty };
        }

        /// <summary>
        /// Runs the DeleteCarePlan stored procedure for one patient plan on a new SqlConnection and
        /// returns the procedure's return value; 0 is the success code in the error table.
        /// </summary>
        private int DeleteCarePlanFromDb(Guid patientUid, Guid patientCarePlanHistoryUid, IAppServerDbContext dbContextProvider)
        {
            int resultCode = 0;
            using (var cmd = new SqlCommand())
            using (var connection = cmd.Connection = new SqlConnection(dbContextProvider.DBContext.ConnectString))
            {
                cmd.Connection.Open();
                cmd.CommandText = "DeleteCarePlan";
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.Add("@PatientUid", SqlDbType.UniqueIdentifier).Value = patientUid;
                cmd.Parameters.Add("@PatientCP_CarePlanUid", SqlDbType.UniqueIdentifier).Value = patientCarePlanHistoryUid;
                // The return value is read through a ReturnValue parameter, so the procedure's
                // result code is available after ExecuteNonQuery.
                cmd.Parameters.Add("RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;

                cmd.ExecuteNonQuery();
                // The value is cast to int. The using blocks dispose the command and the
                // connection even if the call throws.
                resultCode = (int)cmd.Parameters["RETURN_VALUE"].Value;

                cmd.Parameters.Clear();
                cmd.Connection.Close();
            }
            return resultCode;
        }

        /// <summary>
        /// Builds the table from procedure return codes to messages. Codes 0–50 are care plan
        /// results, 101–150 concern history, 201–250 and 301–350 goal history, and a code ending in
        /// 50 means the transaction was rolled back.
        /// </summary>
        private Hashtable GetCarePlanHistoryErrorHashTable()
        {
            Hashtable errorCodes = new Hashtable
                                       {
                                           {0, "Care Plan item deleted successfully."},
                                           {1, "PatientUid is null.  Delete not performed."},
                                           {2, "PatientCP_CarePlanUid is null.  Delete not performed."},
                                           {3, "Care plan CreatedDate is null.  Delete not performed."},
                                           {4, "Care plan CreatedDate is not current UTCDate().  Not same day.  Delete not performed."},
                                           {50, "Care plan delete failed.  Transaction rollbacked.  Delete not performed."},
                                           {101, "Concern history PatientCP_CarePlanUid is null.  Delete not performed."},
                                           {102, "Concern history GroupingUid is null, Delete not performed."},
                                           {103, "Concern history IsCurrentHistoryRow is null.  Delete not performed."},
                                           {104, "Concern history IsCurrentHistoryRow is false.  Delete not performed."},
                                           {105, "Concern history ActiveDate is null.  Delete not performed."},
                                           {106, "Concern history ActiveDate is not current UTCDate().  Not same day.  Delete not performed."},
                                           {150, "Concern history delete failed.  Transaction rollbacked.  Delete not performed."},
                                           {201, "Goal history PatientCP_CarePlanUid is null.  Delete not performed."},
                                           {202, "Goal history GroupingUid is null, Delete not performed."},
                                           {203, "Goal history IsCurrentHistoryRow is null.  Delete not performed."},
                                           {204, "Goal history IsCurrentHistoryRow is false.  Delete not performed."},
                                           {205, "Goal history ActiveDate is null.  Delete not performed."},
                                           {206, "Goal history ActiveDate is not current UTCDate().  Not same day.  Delete not performed."},
                                           {250, "Goal history delete failed.  Transaction rollbacked.  Delete not performed."},
                                           {301, "Goal history PatientCP_CarePlanUid is null.  Delete not performed."},
                                           {302, "Goal history GroupingUid is null, Delete not performed."},
                                           {303, "Goal history IsCurrentHistoryRow is null.  Delete not performed."},
                                           {304, "Goal history IsCurrentHistoryRow is false.  Delete not performed."},
                                           {305, "Goal history ActiveDate is null.  Delete not performed."},
                                           {306, "Goal history ActiveDate is not current UTCDate().  Not same day.  Delete not performed."},
                                           {350, "Goal history delete failed.  Transaction rollbacked.  Delete not performed."}
                                       };

            return errorCodes;
        }

        /// <summary>
        /// Turns a delete return code into a user message naming the item type. Code 0 gives an
        /// empty string; known codes give the table's message and unknown codes a general message.
        /// </summary>
        protected string GetDeleteMessageFromReturnCode(int errorCode, string carePlanHistoryItem)
        {
            string errorMessage = string.Empty;
            // Code 0 is treated as success and returns an empty string without building the table.
            if (errorCode != 0)
            {
                Hashtable resultCodes = GetCarePlanHistoryErrorHashTable();

                // For example, code 104 with "a Concern" gives "The following error occurred while
                // deleting a Concern.  Concern history IsCurrentHistoryRow is false.  Delete not
                // performed."
                if (resultCodes.ContainsKey(errorCode))
                {
                    errorMessage = "The following error occurred while deleting " + carePlanHistoryItem + ".  " +
                                   resultCodes[errorCode];
                }
                else
                {
                    // Codes not in the table, such as 7, give this general message with the item
                    // type added.
                    errorMessage = "An unexpected error has occurred while deleting the Care Plan item " + carePlanHistoryItem + ".";
                }
            }
            return errorMessage;
        }

        /// <summary>
        /// Audits one changed relation of a health concern as a BEFORE list of the recorded names
        /// and an AFTER list from the DTO.
        /// </summary>
        protected void DetailedAudit(IWebApiAuditService auditService, string carePlanName, List<string> priorItems, HealthConcernDto healthConcern, CarePlanService.HealthConcernRelations relation)
        {
            var beforeSb = new StringBuilder();
            var afterSb = new StringBuilder();
            switch (relation)
            {
                case CarePlanService.HealthConcernRelations.Observation:
                    // For example, prior items "BP" and "Weight" with DTO items "BP" give "BEFORE:
                    // (BP,Weight)  AFTER: (BP)".
                    beforeSb.Append("BEFORE: (" + string.Join(",", priorItems.ToArray()) + ")");
                    afterSb.Append("AFTER: (" + string.Join(",", healthConcern.PatientObservationItems.Select(x => x.Name).ToArray()) + ")");
                    audit(auditService, carePlanName, "Health Concern: " + healthConcern.Concern + "  Observation Changes " + beforeSb.ToString() + "  " + afterSb.ToString(), "user", healthConcern.PatientUid);
                    break;
                case CarePlanService.HealthConcernRelations.ProblemDiagnosis:
                    beforeSb.Append("BEFORE: (" + string.Join(",", priorItems.ToArray()) + ")");
                    afterSb.Append("AFTER: (" + string.Join(",", healthConcern.RelatedPatientProblemDiagnoses.Select(x => x.Name).ToArray()) + ")");
                    audit(auditService, carePlanName, "Health Concern: " + healthConcern.Concern + "  Problem Diagnosis Changes " + beforeSb.ToString() + "  " + afterSb.ToString(), "user", healthConcern.PatientUid);
                    break;
                case CarePlanService.HealthConcernRelations.PatientHistory:
                    beforeSb.Append("BEFORE: (" + string.Join(",", priorItems.ToArray()) + ")");                    
                    // Patient history items are written as "question:answer" pairs, matching the
                    // form recorded for the BEFORE list in SaveHealthConcern.
                    afterSb.Append("AFTER: (" + string.Join( ",", healthConcern.RelatedPatientHistory.Select( x => x.QuestionValue + ":" + x.AnswerValue ).ToArray() ) + ")" );
                    audit(auditService, carePlanName, "Health Concern: " + healthConcern.Concern + "  Social History Changes " + beforeSb.ToString() + "  " + afterSb.ToString(), "user", healthConcern.PatientUid);
                    break;
            }
        }

        /// <summary>
        /// Audits a goal's related health concerns as a comma-separated list of the DTO's grouping
        /// uids, or NONE when the list is empty. preExisting does not change the text.
        /// </summary>
        protected void DetailedAudit(IWebApiAuditService auditService, string carePlanName, Guid patientUid, GoalDto goal, bool preExisting, CarePlanService.GoalRelations relation)
        {
            var concernUids = new StringBuilder();
            int i = 1;
            switch (relation)
            {
                case CarePlanService.GoalRelations.HealthConcern:
                    foreach (var value in goal.RelatedHealthConcernGroupingUids)
                    {
                        concernUids.Append(value.ToString());
                        // The separator is added only before the last item, so three uids become
                        // "a, b, c" with no trailing comma.
                        if (i < goal.RelatedHealthConcernGroupingUids.Count())
                        {
                            concernUids.Append(", ");
                        }

                        i++;
                    }
                    // An empty uid list writes "NONE" in place of the uids.
                    if (concernUids.Length > 0)
                    {
                        audit(auditService, carePlanName, "Updating Related Health Concern for Goal: " + goal.Name + "  Health Concern: " + concernUids.ToString(), "user", patientUid);
                    }
                    else
                    {
                        audit(auditService, carePlanName, "Updating Related Health Concern for Goal: " + goal.Name + "  Health Concern: NONE", "user", patientUid);
                    }
                    break;
            }
        }

        /// <summary>
        /// Audits an intervention's description, notes and completed date, taking the BEFORE values
        /// from the captured DTO and the AFTER values from the updated row.
        /// </summary>
        protected void DetailedAudit(IWebApiAuditService auditService, string carePlanName, InterventionDto originalInterventionDto, PatientCP_InterventionHistory intervention)
        {
            var originalValues = new StringBuilder();
            var updatedValues = new StringBuilder();

            // For a new intervention the captured DTO is empty, so the BEFORE part shows blank
            // values.
            originalValues.Append("BEFORE: (Description:" + originalInterventionDto.Description + "  Notes:" +
                                  originalInterventionDto.Notes + " Perform Date: " + originalInterventionDto.CompletedDate.ToString() + ")");

            // The AFTER values are read from the entity after the updates, before the save.
            updatedValues.Append("AFTER: (Description: " + intervention.Description + "  Notes: " + intervention.Notes + " Perform Date: " + intervention.CompletedDate.ToString() + ")");

            audit(auditService, carePlanName, "Intervention Changes: " + originalValues.ToString() + "  " + updatedValues.ToString(), "user", intervention.PatientCP_CarePlan.PatientUid);
        }
    }
}
