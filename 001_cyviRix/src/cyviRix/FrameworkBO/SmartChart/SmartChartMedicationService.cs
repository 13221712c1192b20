/*
 * Takes a list of medications, each carrying a confidence level, and turns it into rows ready for
 * a visit's chart. ProcessMedList drops low-confidence entries and matches the rest against the
 * patient's refills in one stored-procedure call. It then assigns each entry a MedicationAction
 * and builds its dosing suggestion. ProcessDosingSuggestion resolves unit, action and frequency
 * against the medication list tables through the ObjectContext; text it cannot resolve goes into
 * the Post fields instead of becoming a list reference. The unit and frequency lookups share
 * GetMedListFetchSpec, which skips inactive rows and sorts by DisplayOrder when the entity has
 * those columns.
 */
using AppService.Core.Models.ValvivexAI;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication.DosingConditionDto;
using AppService.Frameworks.Core.Mappers;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.CommonFramework;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.SmartChart;
using cyviRix.FrameworkBO.SmartChart.Dtos;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Http;

namespace cyviRix.FrameworkBO.SmartChart
{
    public class SmartChartMedicationService : ISmartChartMedicationService
    {
        /// <summary>
        /// Name of the stored procedure run by GetMatchingRefills; only the first table it returns
        /// is read, one AIRefillMedInfo per row.
        /// </summary>
        private const string _matchAIRefill = "MatchAIRefill";
        private const string MonthUnit = "month";
        private const string WeekUnit = "week";
        private const string DayUnit = "day";
        private const string HourUnit = "hour";
        private const string MinuteUnit = "minute";

        /// <summary>
        /// Maps each row of the refill-matching result to AIRefillMedInfo, whose MatchedName,
        /// StopDate and RelPatientMedicationUid drive the updates in ProcessMedList.
        /// </summary>
        private readonly IAutoTypeMapper<DataRow, AIRefillMedInfo> _aiRefillMedInfoMapper;
        /// <summary>
        /// These two mappers turn list entities into DTOs: the frequency one serves
        /// GetMedicationFrequencies and the unit one serves GetMedicationUnitList.
        /// </summary>
        private readonly IAutoTypeMapper<ListMedicationFrequency, MedicationFrequencyDto> _listMedFrequencyMapper;
        private readonly IAutoTypeMapper<ListMedicationUnit, MedicationUnitDto> _listMedUnitMapper;
        /// <summary>
        /// Fills DosesPerDay on frequency DTOs whose list row leaves it unset.
        /// </summary>
        private readonly ISigwriterService _sigwriterService;
        
        #region Constructor

        /// <summary>
        /// Stores the injected dependencies as given; nothing is checked here, so a null one only
        /// fails at its first use.
        /// </summary>
        public SmartChartMedicationService(
            IAutoTypeMapper<DataRow, AIRefillMedInfo> aiRefillMedInfoMapper,
            IAutoTypeMapper<ListMedicationFrequency, MedicationFrequencyDto> listMedFrequencyMapper,
            IAutoTypeMapper<ListMedicationUnit, MedicationUnitDto> listMedUnitMapper,
            ISigwriterService sigwriterService)
        {
            _aiRefillMedInfoMapper = aiRefillMedInfoMapper;
            _listMedFrequencyMapper = listMedFrequencyMapper;
            _listMedUnitMapper = listMedUnitMapper;
            _sigwriterService = sigwriterService;
        }

        #endregion

        #region Process List

        /// <summary>
        /// Whenever there is something to process, the result is a new filtered list, but the DTOs
        /// in it are the same objects, changed in place.
        /// </summary>
        public List<MedicationsDto> ProcessMedList(
            ObjectContext objectContext,
            ICurrentUserBase currentUser,
            Guid currentUserId, 
            Visit visit,
            List<MedicationsDto> medList)
        {

            // Null or empty input is returned as is before visit is read, so visit is never
            // touched for an empty list.
            if (medList?.Any() != true) return medList;
            var patient = visit.Patient;

            //get only those that have confidence over 70%
            medList = medList.Where(x => GetConfidenceValue(x.ConfidenceLevel) > 70).ToList();
            // One database call covers every remaining name; GetMatchingRefills joins them with
            // '|', so names A and B are sent as "A|B".
            var matchedMeds = GetMatchingRefills(objectContext, medList.Select(x => x.DrugName).ToList(), patient.PersonUid);

            // Each med is matched by exact, case-sensitive equality of its current DrugName with
            // OriginalSearchName, so the lookup has to run before DrugName is replaced below; if
            // several rows match, the first returned wins.
            medList.ForEach(med =>
            {
                //find the med in the matched meds by searching for the name in MatchedName
                var refillInfo = matchedMeds.FirstOrDefault(x => x.OriginalSearchName == med.DrugName);
 
                // calculate and set action in the medication model
                med.MedicationAction = DetermineMedicationAction(med.MedicationAction, visit.VisitDate, refillInfo);

                // Only Existing and Stop take the matched name. An Offboarded med keeps its own
                // name even when a refill matched, and Onboarded never has refillInfo.
                if (refillInfo != null && (med.MedicationAction == MedicationAction.Existing || med.MedicationAction == MedicationAction.Stop))
                {
                    // Only set MatchedMedName if not null
                    med.DrugName = refillInfo.MatchedName;
                }

                //set up or ready processed dosing suggestion in the medication model
                med.ProcessedDosingSuggestion = new DosingSuggestionDto { Description = "" };

                // The dosing suggestion reads DrugForm, StrengthUnits, AdministrationMethod and
                // the frequency and instruction fields, not DrugName, so the rename above does not
                // change it.
                med.ProcessedDosingSuggestion = ProcessDosingSuggestion(objectContext, currentUser, currentUserId, med);

                // Always set the RelPatientMedId (null if no match found or RelPatientMedicationUid is null)
                med.RelPatientMedId = refillInfo?.RelPatientMedicationUid?.ToString();
            });

            // Filter out medications with MedicationAction 0 (SKIP)
            medList = medList.Where(x => x.MedicationAction != MedicationAction.Skip).ToList();

            // Skip entries are removed only after the loop, so the dosing suggestion and
            // RelPatientMedId computed for them are dropped with them.
            return medList;
        }

        /// <summary>
        /// Reads the integer before the first '%'. "85%" and "85" give 85, while null, empty,
        /// "85.5%" or text such as "high" give 0, which the caller's &gt; 70 test rejects; exactly
        /// 70 is rejected too.
        /// </summary>
        private int GetConfidenceValue(string confidenceStr)
        {
            if (string.IsNullOrEmpty(confidenceStr)) return 0;
            var parts = confidenceStr.Split('%');
            int.TryParse(parts[0], out int result);
            return result;
        }

        /// <summary>
        /// Any incoming action other than Offboarded is ignored and recomputed from the refill
        /// match and the dates. For a visit on the 10th: no match gives Onboarded, a refill
        /// stopping on the 15th or on the 10th gives Existing, and one that stopped on the 5th
        /// gives Stop.
        /// </summary>
        private MedicationAction DetermineMedicationAction(MedicationAction currentAction, NeoDate visitDate, AIRefillMedInfo refillInfo)
        {
            // An Offboarded med needs a matched refill to stop; without one it becomes Skip and
            // ProcessMedList drops it.
            if (currentAction == MedicationAction.Offboarded)
            {
                //if there was a strong matching med in the refills table, person wants us to stop the med, stop it
                if (refillInfo != null)
                {
                    return MedicationAction.Offboarded;
                }
                else
                    //but just in case there was no med to stop, we need to just skip that med
                    return MedicationAction.Skip;
            }

            if (refillInfo == null)
                return MedicationAction.Onboarded;

            // Written as not-greater, so a visit on the stop date itself still counts as Existing.
            if (!(visitDate > refillInfo.StopDate))
                return MedicationAction.Existing;

            return MedicationAction.Stop;
        }

        /// <summary>
        /// Several rows may share an OriginalSearchName; ProcessMedList then uses whichever comes
        /// first.
        /// </summary>
        private List<AIRefillMedInfo> GetMatchingRefills(
            ObjectContext objectContext,
            List<string> medNames,
            Guid patientId,
            bool includeDeleted = false)
        {
            var dataSet = objectContext.DbDataStore.FetchDataSet(
               _matchAIRefill,
               "@delimitedSearches", string.Join("|", medNames),
               "@patientuid", patientId,
               "@includeDeleted", includeDeleted);

            var resultsList = dataSet.Tables[0].Rows
                .Cast<DataRow>()
                .Select(row => _aiRefillMedInfoMapper.Map(row))
                .ToList();

            return resultsList;
        }

        #endregion

        #region Dosing Suggestion
        /// <summary>
        /// Builds a DosingSuggestionDto from the med's raw fields. Unit and frequency become list
        /// references only when a row with a real Id is found; otherwise their text is carried in
        /// PostUnits and PostFrequency. PrnReason, StartText, EndText and the remaining Post fields
        /// are set to null.
        /// </summary>
        public DosingSuggestionDto ProcessDosingSuggestion(
            ObjectContext objectContext,
            ICurrentUserBase currentUser,
            Guid currentUserId, 
            MedicationsDto med)
        {
            MedicationUnitDto unit = new MedicationUnitDto();

            string newUnit = "";

            // DrugForm is the unit text when present; StrengthUnits is used only when DrugForm is
            // null or empty.
            unit = SetUnit(objectContext, currentUser, currentUserId, string.IsNullOrEmpty(med.DrugForm) ? med.StrengthUnits : med.DrugForm);

            // When no row matches, the unit lookup falls back to a DTO carrying only Name, so a
            // null or empty Id is how a miss is recognised here.
            if (unit?.Id == null || unit.Id == Guid.Empty)
            {
                // we didn't find a unit match but if there was any unit, we need to add that as a suffix to the instructions
                // or drop the instructions entirely if no unit was found

                newUnit = unit?.Name;
                unit = null; // <-- This prevents validation error when saving and clears out the Dosing Suggestion on the row
            }

            // Yields null for an empty or unrecognised administration method, which leaves Action
            // unset.
            var action = GetAction(objectContext, med.AdministrationMethod);
            var (frequency, remainingInstructions) = GetFrequency(objectContext, med);

            // Update Sigtext and Instructions on flowsheetmed
            var processedDosingSuggestion = new DosingSuggestionDto
            {
                Description = med.Instructions,
                Quantity = med.QuantityPerAction,
                Duration = med.Days,
                Frequency = frequency,
                PostFrequency = remainingInstructions, // <-- Preserve frequency info before going transparent
                PrescribeAsNeeded = med.PrescribeAsNeeded == true,

                Units = unit, // <-- possibly set to null, so we need to add that to the unit as a suffix
                PostUnits = newUnit,

                //// set these to transparent for processing, different UI will override the relevant ones at that moment when the UI appears, or
                //// decide to add them up into the Description fields 
                Action = action,
                PrnReason = null,
                StartText = null,
                PostAction = null,
                PostDosage = null,
                PostRoute = null,
                PostPrn = null,
                EndText = null,
            };

            return processedDosingSuggestion;
        }

        /// <summary>
        /// Returns the frequency list entry, or null, plus the free text for PostFrequency. With
        /// abbreviation "BID", Frequency "twice a day" and Instructions "with food", it returns the
        /// BID entry if one exists and "twice a day with food". With no abbreviation, Instructions
        /// is not appended, so the text is just Frequency or empty.
        /// </summary>
        private (MedicationFrequencyDto frequencyDto, string instructions) GetFrequency(ObjectContext objectContext, MedicationsDto med)
        {
            // Case 1: No frequency at all - preserve original instructions
            if (string.IsNullOrEmpty(med.FrequencyAbbreviation))
                return (null, med.Frequency ?? string.Empty);

            // Case 2: Try to find frequency in repository
            var frequencyDto = !string.IsNullOrEmpty(med.FrequencyAbbreviation)
                ? FindMedicationFrequency(objectContext, med.FrequencyAbbreviation)
                : null;

            // Case 3: Check if found frequency has an ID
            if (frequencyDto?.Id == null || frequencyDto.Id == Guid.Empty)
                frequencyDto = null; // We'll use the instructions instead

            // Build the final instructions string
            var instructions = med.Frequency;
            // Instructions are appended after a single space and stand alone when Frequency is
            // empty. If Instructions is empty, the text is Frequency unchanged, which may be null.
            if (!string.IsNullOrEmpty(med.Instructions))
            {
                instructions = string.IsNullOrEmpty(instructions)
                    ? med.Instructions
                    : instructions + " " + med.Instructions;
            }

            return (frequencyDto, instructions);
        }

        /// <summary>
        /// Matches Name exactly and case-sensitively. SingleOrDefault cannot meet duplicates,
        /// because GetMedicationFrequencies already keeps one entry per Name. A miss returns a DTO
        /// with only Name set, which GetFrequency treats as not found.
        /// </summary>
        public MedicationFrequencyDto FindMedicationFrequency(ObjectContext objectContext, string name)
        {
            var medFrequency = GetMedicationFrequencies(objectContext).SingleOrDefault(x => x.Name == name);

            if (medFrequency == null)
            {
                medFrequency = new MedicationFrequencyDto();
                medFrequency.Name = name;
            }

            return medFrequency;
        }

        private string GetFrequencyText(int frequency, int interval, string intervalUnit)
        {
            if (string.IsNullOrEmpty(intervalUnit) || interval == 0 || frequency == 0) return string.Empty;

            if (frequency != 1)
            {
                string frequencyUnit = interval == 1 ? intervalUnit : interval.ToString() + " " + intervalUnit + "s";
                return $"{frequency} times per {frequencyUnit}";
            }
            // frequency is 1 - singular frequency text
            if (interval == 1)
            {
                switch (intervalUnit)
                {
                    case DayUnit:
                        return "once daily";
                    case HourUnit:
                        return "every hour";
                    case WeekUnit:
                        return "once weekly";
                    case MonthUnit:
                        return "once a month";
                    case MinuteUnit:
                        return "every minute";
                }
            }

            return $"every {interval} {intervalUnit}s";
        }
        /// <summary>
        /// First searches the text for a unit Guid. If that unit row exists, its fields are copied
        /// into a DTO by hand; otherwise the search falls back to FindMedicationUnit by name. Only
        /// the name fallback passes through the imperial-unit exclusion in GetMedicationUnitList.
        /// </summary>
        private MedicationUnitDto SetUnit(ObjectContext objectContext, ICurrentUserBase currentUser, Guid currentUserId, string text)
        {
            Guid unitUid = ViewSearchDrugsAndSigs.MedicationUnitUid_SearchDosingSuggestion(text);
            if (unitUid != Guid.Empty)
            {
                ListMedicationUnit medicationUnit = new ListMedicationUnitFactory(objectContext).FindObject(unitUid);
                if (medicationUnit != null)
                {

                    var unit = new MedicationUnitDto
                    {
                        DisplayOrder = medicationUnit.DisplayOrder,
                        ExternalID = medicationUnit.ExternalID,
                        Id = medicationUnit.MedicationUnitUid,
                        Name = medicationUnit.Name,
                        Notes = medicationUnit.Notes,
                        PatientInstructions = medicationUnit.PatientInstructions,
                        PrescriptionText = medicationUnit.PrescriptionText,
                        ProfessionalInstructions = medicationUnit.ProfessionalInstructions
                    };

                    return unit;
                }
            }

            return FindMedicationUnit(objectContext, currentUser, currentUserId, text);
        }

        /// <summary>
        /// Returns the first unit found, in DisplayOrder where that column exists. A miss yields a
        /// DTO with only Name set and no Id. A null name adds no Name condition, so the first
        /// allowed active unit is returned.
        /// </summary>
        public MedicationUnitDto FindMedicationUnit(ObjectContext objectContext, ICurrentUserBase currentUser, Guid currentUserId, string name, bool? excludeImperialUnits = null)
        {
            var medicationUnit = GetMedicationUnits(objectContext, currentUser, currentUserId, name, excludeImperialUnits).FirstOrDefault();
            if (medicationUnit == null)
            {
                medicationUnit = new MedicationUnitDto { Name = name };
            }

            return medicationUnit;
        }

        /// <summary>
        /// Retries once with "(s)" appended when the exact name finds nothing, so "tablet" can
        /// match a row named "tablet(s)". There is no retry when the name is null or empty.
        /// </summary>
        public IEnumerable<MedicationUnitDto> GetMedicationUnits(
            ObjectContext objectContext,
            ICurrentUserBase   currentUser,
            Guid currentUserId, 
            string name = null, 
            bool? excludeImperialUnits = null)
        {
            var result = GetMedicationUnitList(objectContext, currentUser, currentUserId, _listMedUnitMapper, name: name, excludeImperialUnits: excludeImperialUnits);

            if (result == null || !result.Any())
            {
                if (!string.IsNullOrEmpty(name))
                {
                    name += "(s)";
                    result = GetMedicationUnitList(objectContext, currentUser, currentUserId, _listMedUnitMapper, name: name, excludeImperialUnits: excludeImperialUnits);
                }
            }

            return result;
        }

        /// <summary>
        /// Decides whether imperial units are withheld. An explicit excludeImperialUnits wins;
        /// otherwise the current user's setting is used if the user initialises, and the setting's
        /// default applies when neither is available.
        /// </summary>
        private IEnumerable<TResult> GetMedicationUnitList<TResult>(
            ObjectContext objectContext, 
            ICurrentUserBase currentUser,
            Guid currentUserId,
            IAutoTypeMapper<ListMedicationUnit, TResult> mapper,Guid? id = null, string name = null, bool? excludeImperialUnits = null)
        {
            var qualifier = new FluentDynamicQualifier();

            // exclude starts as true when the setting's default does not allow imperial units.
            var exclude = OtherSettings.AllowImperialUnitsInPrescription.DefaultValue == false;

            if (excludeImperialUnits != null)
            {
                exclude = excludeImperialUnits.Value;
            }
            else if (currentUser != null && currentUser.Init(currentUserId, out string result))
            {
                exclude = currentUser.GetOtherSettings<bool>(OtherSettings.AllowImperialUnitsInPrescription) == false;
            }

            if (exclude == true)
            {
                // When a single id is asked for and it is itself imperial, the query is skipped
                // and an empty sequence returned.
                if (id != null && ListMedicationUnit.ImperialUnits.Contains(id.Value))
                {
                    //just stop the search if we already know we don't allow the entire group
                    return Enumerable.Empty<TResult>();
                }
                //no point in doing the search against units that are already slated to be withheld
                qualifier.AppendNotInCondition("MedicationUnitUid", ListMedicationUnit.ImperialUnits);
            }
            
            // The NOT IN condition goes in as the starting qualifier, so the conditions
            // GetMedListFetchSpec adds are combined with it in one query.
            var fetchSpec = GetMedListFetchSpec<ListMedicationUnit>(id, name, qualifier);

            var list = objectContext.GetObjects(fetchSpec)
                .Cast<ListMedicationUnit>()
                .Select(mapper.Map)
                .ToList();

            return list;
        }

        /// <summary>
        /// Loads all active frequencies and keeps one entry per Name through the Distinct overload
        /// that compares Name. DosesPerDay is then computed for entries whose row leaves it unset.
        /// The list is rebuilt on every call, including each FindMedicationFrequency lookup.
        /// </summary>
        public IEnumerable<MedicationFrequencyDto> GetMedicationFrequencies(ObjectContext objectContext)
        {
            var list = GetMedicationList(
                objectContext, 
                _listMedFrequencyMapper
                ).Distinct((s, t) => s.Name == t.Name).ToList();

            // Try to determine number of times per day
            foreach (var med in list.Where(x => !x.DosesPerDay.HasValue))
            {
                med.DosesPerDay = _sigwriterService.GetFrequencyTimesPerDay(med);
            }

            return list;
        }

        /// <summary>
        /// Generic fetch-and-map used for frequencies; the only filters are the ones
        /// GetMedListFetchSpec adds.
        /// </summary>
        private IEnumerable<TResult> GetMedicationList<TSource,TResult>(ObjectContext objectContext, IAutoTypeMapper<TSource, TResult> autoMapper, Guid? id = null, string name = null)
        {
            var fetchSpec = GetMedListFetchSpec<TSource>(id, name);

            var list = objectContext.GetObjects(fetchSpec)
                .Cast<TSource>()
                .Select(autoMapper.Map)
                .ToList();

            return list;

        }
        /// <summary>
        /// Builds the fetch for list entity T from its entity map. Checking the columns lets the
        /// same code serve tables with or without Inactive and DisplayOrder: inactive rows are left
        /// out and rows sort by DisplayOrder only where those columns exist, else SortOrderings
        /// stays null. Conditions are added on top of any supplied startingQualifier.
        /// </summary>
        private FetchSpecification GetMedListFetchSpec<T>(Guid? id = null, string name = null, FluentDynamicQualifier startingQualifier = null)
        {
            // add special query for routes to include unspecified route
            var entityMap = ObjectContext.EntityMapFactory.GetMap(typeof(T), true);

            var qualifier = startingQualifier ?? new FluentDynamicQualifier();

            PropertyComparer[] sortOrderings = null;

            if (entityMap.HasColumn("Inactive"))
                qualifier.AppendCondition("Inactive", false);

            if (id != null)
            {
                // Specific medication requested
                qualifier.AppendCondition(entityMap.PrimaryKeyColumn, id);
            }

            // Name is tested against null only, so an empty string still adds an equality
            // condition.
            if (name != null)
            {
                // Specific medication requested
                qualifier.AppendCondition("Name", name);
            }

            if (entityMap.HasColumn("DisplayOrder"))
            {
                sortOrderings = new[]
                {
                    new PropertyComparer("DisplayOrder")
                };
            }

            var fetchSpec = new FetchSpecification(entityMap)
            {
                Qualifier = qualifier.Qualifier,
                SortOrderings = sortOrderings
            };

            return fetchSpec;
        }

        /// <summary>
        /// Maps the administration-method word, lowered with ToLower so letter case does not
        /// matter, to one of thirteen fixed action Guids, then loads that action row. An empty or
        /// unrecognised word returns null.
        /// </summary>
        private MedicationActionDto GetAction(ObjectContext objectContext, string aiAction)
        {
            if (string.IsNullOrEmpty(aiAction)) return null;
            Guid actionUid = Guid.Empty;
            switch (aiAction.ToLower())
            {
                case "administer":
                    actionUid = SystemGuid.MedicationAction_Administer;
                    break;
                case "apply":
                    actionUid = SystemGuid.MedicationAction_Apply;
                    break;
                case "chew":
                    actionUid = SystemGuid.MedicationAction_Chew;
                    break;
                case "give":
                    actionUid = SystemGuid.MedicationAction_Give;
                    break;
                case "infuse":
                    actionUid = SystemGuid.MedicationAction_Infuse;
                    break;
                case "inhale":
                    actionUid = SystemGuid.MedicationAction_Inhale;
                    break;
                case "inject":
                    actionUid = SystemGuid.MedicationAction_Inject;
                    break;
                case "insert":
                    actionUid = SystemGuid.MedicationAction_Insert;
                    break;
                case "instill":
                    actionUid = SystemGuid.MedicationAction_Instill;
                    break;
                case "spray":
                    actionUid = SystemGuid.MedicationAction_Spray;
                    break;
                case "swallow":
                    actionUid = SystemGuid.MedicationAction_Swallow;
                    break;
                case "take":
                    actionUid = SystemGuid.MedicationAction_Take;
                    break;
                case "use":
                    actionUid = SystemGuid.MedicationAction_Use;
                    break;
                default:
                    return null;
            }

            // A known word can still find no action row, and then null is returned just as for an
            // unknown word.
            var action = new ListMedicationActionFactory(objectContext).FindObject(actionUid);
            if (action == null) return null;

            var medAction = new MedicationActionDto
            {
                DisplayOrder = action.DisplayOrder,
                ExternalID = action.ExternalID,
                Id = action.MedicationActionUid,
                Name = action.Name,
                Notes = action.Notes
            };

            return medAction;
        }
        #endregion
    }
}
