/*
 * Serves the macro feature: it lists the macros a user may use, resolves a chosen macro into a
 * value for an editor, and saves, deletes and looks up macro definitions and their linked data.
 * Listing reads macro rows through the user's macro groups and then lets a pre-processor activator
 * expand or drop entries. Resolving a value checks the macro and visit, then hands a parameter
 * object to the action activator and turns any failure into a comment result. Saving syncs a
 * macro's diagnoses and procedures with the request before one SaveChanges commits them together.
 */
using AppService.Core.Models.FND.Macros;
using AppService.Core.Models.Macros;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.ServerLogging;

namespace cyviRix.FrameworkBO.FND.Macros
{
    /// <summary>
    /// Holds no per-call state beyond the injected collaborators, so every method works only on the
    /// ObjectContext it is given.
    /// </summary>
    public class FndMacroService : Interfaces.FND.IFndMacroService
    {
        /// <summary>
        /// Produces the value of a macro from its action AQN; used only by PerformMacroAction.
        /// </summary>
        private readonly IFndMacroActionActivator fndMacroActionActivator;
        /// <summary>
        /// Expands or replaces macros that name a pre-process AQN; used only by PreProcessMacros.
        /// </summary>
        private readonly IFndPreProcessorActivator fndPreProcessorActivator;
        /// <summary>
        /// Gives access to the log through Instance(); errors from GetValue and PerformMacroAction
        /// are written here.
        /// </summary>
        private readonly ILogByAssemblyLogger logger;

        public FndMacroService(Interfaces.FND.Macros.IFndMacroActionActivator fndMacroActionActivator, IFndPreProcessorActivator fndPreProcessorActivator, ILogByAssemblyLogger logger)
        {
            this.fndMacroActionActivator = fndMacroActionActivator;
            this.fndPreProcessorActivator = fndPreProcessorActivator;
            this.logger = logger;
        }

        /// <summary>
        /// A missing id is a Failure, but an id that matches no visit still succeeds with an empty
        /// dto.
        /// </summary>
        public CommandResult<MacroVisitDto> GetCurrentVisit(ObjectContext context, Guid? visitId)
        {
            if (!visitId.HasValue)
            {
                return CommandResult.Failure<MacroVisitDto>();
            }

            Visit visit = new VisitFactory(context).FindObject(visitId);
            // The null-conditional map lets an unknown visit fall back to a blank MacroVisitDto
            // instead of null.
            MacroVisitDto dto = visit?.Map<MacroVisitDto>() ?? new MacroVisitDto();

            return CommandResult.Success<MacroVisitDto>(dto);
        }

        /// <summary>
        /// Fetches the user's macros and then runs them through the pre-processors, so the returned
        /// list can differ in length and order from the rows read.
        /// </summary>
        public CommandResult<List<MacroDefinitionDto>> GetList(ObjectContext objectContext, Guid currentUserId, MacroGetDto macroGetDto)
        {
            // A null request or empty VisitId means no visit context, so macros flagged
            // VisitRequired are left out of the query.
            bool visitRequired = !String.IsNullOrEmpty(macroGetDto?.VisitId);

            List<MacroDefinitionDto> macros = GetMacroDefinitionsByUserId(objectContext, currentUserId, visitRequired);

            PreProcessMacros(objectContext, macros, macroGetDto);

            return CommandResult.Success<List<MacroDefinitionDto>>(macros);
        }

        /// <summary>
        /// Builds one qualifier from several conditions and loads the matching ListMacro rows, then
        /// maps each to a dto.
        /// </summary>
        private static List<MacroDefinitionDto> GetMacroDefinitionsByUserId(ObjectContext objectContext, Guid currentUserId, bool visitRequired)
        {
            // The user's group links decide which macro groups are searched.
            IEntityObjectList<RelMacroGroupUser> relMacroGroupUsers = new RelMacroGroupUserFactory(objectContext).Find("UserUid = {0}", currentUserId);

            // Inactive macros are always excluded.
            FluentDynamicQualifier qualifier = new FluentDynamicQualifier().AppendCondition("Inactive", false);
            if (!visitRequired)
            {
                // Without a visit, only macros with VisitRequired false qualify; SaveMacro is what
                // sets that flag.
                qualifier.AppendCondition("VisitRequired", false);
            }

            // A user with at least one group link sees the macros of those groups only.
            if (relMacroGroupUsers.Any())
            {
                qualifier.AppendInCondition("MacroGroupUid", relMacroGroupUsers.Select(x => x.MacroGroupUid).ToArray());
            }
            else
            {
                // A user with no group links falls back to the groups named Common and System.
                qualifier.AppendInCondition("MacroGroup.Name", new List<string> { "Common", "System" });
            }

            // The spans load the diagnosis, procedure and text editor relations with each macro,
            // which the mapping to MacroDefinitionDto can then read.
            FetchSpecification fetchSpecification = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListMacro), true))
            {
                Qualifier = qualifier.Qualifier,
                Spans = new[] { "ListMacroDiagnosis", "ListMacroProcedure", "RelMacroTextEditor" }
            };

            IEntityObjectList<ListMacro> listMacros = objectContext.GetObjects<ListMacro>(fetchSpecification);

            var macros = listMacros.Select(x => x.Map<MacroDefinitionDto>()).ToList();

            return macros;
        }

        /// <summary>
        /// Walks the list from the end so that RemoveAt at index i never shifts an entry still to
        /// be visited, and entries appended by AddRange sit beyond i and are never pre-processed
        /// again. For example, with [A, B, C] where C expands to [C1, C2]: at i = 2 C is removed
        /// and the list becomes [A, B, C1, C2], then i = 1 visits B.
        /// </summary>
        private void PreProcessMacros(ObjectContext objectContext, List<MacroDefinitionDto> macros, MacroGetDto macroGetDto)
        {
            for (int i = macros.Count - 1; i >= 0; i--)
            {
                MacroDefinitionDto macro = macros[i];
                if (!String.IsNullOrEmpty(macro.PreProcessAQN))
                {
                    List<MacroDefinitionDto> preProcessed = null;
                    try
                    {
                        // The pre-processor gets the original request, so it can use the same
                        // VisitId or other fields the caller sent.
                        preProcessed = fndPreProcessorActivator.PreProcess(objectContext, macro, macroGetDto);
                    }
                    catch (Exception)
                    {
                        // A throwing pre-processor yields an empty list, which removes that macro
                        // from the result without failing the whole call.
                        preProcessed = new List<MacroDefinitionDto>();
                    }

                    // A null result keeps the original macro in place; any non-null list, even an
                    // empty one, replaces it.
                    if (preProcessed != null)
                    {
                        macros.RemoveAt(i);
                        macros.AddRange(preProcessed);
                    }
                }
            }
        }

        /// <summary>
        /// An id that matches no patient still succeeds with an empty MacroPatientDto.
        /// </summary>
        public CommandResult<MacroPatientDto> GetPatient(ObjectContext context, Guid patientId)
        {
            Patient patient = new PatientFactory(context).FindObject(patientId);
            MacroPatientDto dto = patient?.Map<MacroPatientDto>() ?? new MacroPatientDto();

            return CommandResult.Success<MacroPatientDto>(dto);
        }

        /// <summary>
        /// Returns every persistent text saved by this user for this patient, across all editor
        /// contexts; an empty list is still a success.
        /// </summary>
        public CommandResult<List<PersistentMacroTextDto>> GetPersistentMacroTexts(ObjectContext context, Guid currentUserId, Guid patientId)
        {
            var persistentMacroTexts = new PersistentMacroTextFactory(context)
                .Find("UserUid = {0} and PatientUid = {1}", currentUserId, patientId)
                .Select(x => x.Map<PersistentMacroTextDto>()).ToList();

            return CommandResult.Success<List<PersistentMacroTextDto>>(persistentMacroTexts);
        }

        /// <summary>
        /// Finds the latest other visit of the same patient: VisitDate is sorted descending and
        /// FetchLimit 1 keeps only the first row. The current visit is excluded by its id, and the
        /// third condition is given null as its argument.
        /// </summary>
        public CommandResult<MacroVisitDto> GetPreviousVisit(ObjectContext context, Guid patientId, Guid? visitId)
        {
            if (!visitId.HasValue)
            {
                return CommandResult.Failure<MacroVisitDto>();
            }

            FetchSpecification<Visit> fetchSpecification = new FetchSpecification<Visit>
            {
                FetchLimit = 1
            };
            fetchSpecification.AddSortOrdering("VisitDate", SortDirection.Descending);
            fetchSpecification.Qualifier = Qualifier.Format("VisitUid != {0} and PatientUid = {1} and VisitTypeUid = {2}", visitId, patientId, null);

            Visit visit = new VisitFactory(context).FindFirst(fetchSpecification);

            // With no earlier visit the result is a blank dto, not a failure.
            MacroVisitDto dto = visit?.Map<MacroVisitDto>() ?? new MacroVisitDto();

            return CommandResult.Success<MacroVisitDto>(dto);
        }

        /// <summary>
        /// Each check below returns a Success whose Action is Comment and whose Value holds the
        /// message, so the editor inserts a comment instead of getting an error. The order is macro
        /// first, then visit id, then visit row.
        /// </summary>
        public CommandResult<MacroActionValueDto> GetValue(ObjectContext context, Guid currentUserId, string macroName, Guid macroResultId, IEnumerable<Guid> macroSelectionIds, Guid? visitId, string editorName)
        {
            var macroActionValueDto = new MacroActionValueDto();
            macroActionValueDto.MacroResultId = macroResultId;

            ListMacro listMacro = new ListMacroFactory(context).FindObject(macroResultId);
            if (listMacro == null || String.IsNullOrEmpty(listMacro.ActionAQN))
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                // listMacro may be null here, in which case CreateErrorText returns the message
                // alone.
                macroActionValueDto.Value = CreateErrorText("There is no macro content to insert", listMacro);
                // The log line uses the requested macroName, since the macro row may not exist.
                logger.Instance().Error(CreateErrorText("FndMacroService: Macro not found or no Action AQN defined", macroName));
                return CommandResult.Success(macroActionValueDto);
            }
            if (!visitId.HasValue)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                macroActionValueDto.Value = CreateErrorText("No visit specified!", listMacro);
                // In this branch visitId has no value, so GetValueOrDefault logs Guid.Empty.
                logger.Instance().Error($"FndMacroService: {macroActionValueDto.Value} VisitUid {visitId.GetValueOrDefault()}");
                return CommandResult.Success(macroActionValueDto);
            }

            // The visit is loaded to supply PatientUid to the action parameters.
            Visit visit = context.GetObject<Visit>(visitId.Value);
            if (visit == null)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                macroActionValueDto.Value = CreateErrorText("Unable to locate visit!", listMacro);
                logger.Instance().Error($"FndMacroService: {macroActionValueDto.Value} VisitUid {visitId}");
                return CommandResult.Success(macroActionValueDto);
            }

            // Gathers everything the action needs into one immutable parameter object; the AQN
            // comes from the stored macro, not the caller.
            var valueParameters = new ActionValueParameters.Builder()
                .MacroUid(macroResultId)
                .MacroName(macroName)
                .CurrentUserUid(currentUserId)
                .PatientUid(visit.PatientUid)
                .SelectionUids(macroSelectionIds)
                .VisitUid(visitId.Value)
                .EditorName(editorName)
                .ActionAqn(listMacro.ActionAQN)
                .Build();

            return PerformMacroAction(context, valueParameters, macroActionValueDto);
        }

        /// <summary>
        /// A non-null activator result is returned as is, relying on the implicit conversion from
        /// MacroActionValueDto to the command result. A null result or any exception becomes a
        /// Comment carrying an error text built from the macro name, and only exceptions are
        /// logged.
        /// </summary>
        private CommandResult<MacroActionValueDto> PerformMacroAction(ObjectContext context, ActionValueParameters valueParameters, MacroActionValueDto macroActionValueDto)
        {
            try
            {
                MacroActionValueDto macroAction = fndMacroActionActivator.GetMacroActionValue(context, valueParameters);

                if (macroAction != null)
                {
                    return macroAction;
                }

                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                macroActionValueDto.Value = CreateErrorText("There is no macro content to insert", valueParameters.MacroName);
                return macroActionValueDto;
            }
            catch (NotImplementedException notImplementedException)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                macroActionValueDto.Value = CreateErrorText("Unable to get value " + notImplementedException.Message, valueParameters.MacroName);
                logger.Instance().Error("PerformMacroAction: " + macroActionValueDto.Value, notImplementedException);
                return CommandResult.Success(macroActionValueDto);
            }
            catch (Exception exception)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                macroActionValueDto.Value = CreateErrorText("Unable to get value " + exception.Message, valueParameters.MacroName);
                logger.Instance().Error("PerformMacroAction: " + macroActionValueDto.Value, exception);
                return CommandResult.Success(macroActionValueDto);
            }
        }

        /// <summary>
        /// Saves the macro definition and returns the Macro object that represents it
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="macroDefinition"></param>
        /// <returns></returns>
        public ListMacro SaveMacro(ObjectContext objectContext, MacroDefinitionDto macroDefinition)
        {
            // An empty id, the all-zero Guid string, or an id with no matching row each create a
            // new macro; any other id must be a valid Guid string or Guid.Parse throws.
            ListMacro macro;
            if (String.IsNullOrEmpty(macroDefinition.Id) || macroDefinition.Id == Guid.Empty.ToString())
            {
                macro = objectContext.CreateObject<ListMacro>();
            }
            else
            {
                macro = objectContext.GetObject<ListMacro>(Guid.Parse(macroDefinition.Id));
                if (macro == null)
                {
                    macro = objectContext.CreateObject<ListMacro>();
                }
            }

            macro.Name = macroDefinition.Name;
            macro.Description = macroDefinition.Description;
            macro.Text = macroDefinition.Text;
            macro.DataContext = macroDefinition.DataContext;
            macro.DataSource = macroDefinition.DataSource;
            // MacroGroup must be set and hold a Guid string, or this line throws before anything
            // is saved.
            macro.MacroGroupUid = Guid.Parse(macroDefinition.MacroGroup.MacroGroupId);
            // Only newly created macros are forced active; an existing macro keeps its current
            // Inactive value.
            if (macro.IsCreated)
            {
                macro.Inactive = false;
            }

            // The macro's MacroUid is used as the foreign key by the child rows created in these
            // calls, which are committed by the SaveChanges below.
            SaveDxs(objectContext, macroDefinition.AddDxs, macro);
            // Two calls share one table, split by isPerformed: true syncs AddSPs, false syncs
            // AddSOs, and each call only touches rows with its own flag.
            SaveProcs(objectContext, macroDefinition.AddSPs, macro, true);
            SaveProcs(objectContext, macroDefinition.AddSOs, macro, false);

            macro.Goal = macroDefinition.Goal;

            // A macro needs a visit if it works on diagnoses or allergies, has a goal, or links
            // any diagnosis or procedure; GetMacroDefinitionsByUserId hides such macros when no
            // visit is given. The Add lists must be non-null for Any to run.
            if ((macro.DataContext == ListMacro.DataContexts.Diagnosis) ||
                (macro.DataSource == ListMacro.DataSources.Allergy) ||
                !String.IsNullOrEmpty(macroDefinition.Goal) ||
                macroDefinition.AddDxs.Any() ||
                macroDefinition.AddSPs.Any() ||
                macroDefinition.AddSOs.Any())
            {
                macro.VisitRequired = true;
            }
            else
            {
                macro.VisitRequired = false;
            }

            // One SaveChanges commits the macro, the new child rows and the deletions together.
            objectContext.SaveChanges();

            return macro;
        }

        /// <summary>
        /// Makes the stored procedures with this isPerformed flag match addProcs. Entries in both
        /// are left alone, request-only entries are created, and stored-only entries are deleted.
        /// Example: stored P1 and P2, request P2 and P3 gives P2 kept, P3 created, P1 deleted.
        /// </summary>
        protected void SaveProcs(ObjectContext objectContext, IEnumerable<MacroAddProceduresDto> addProcs, ListMacro macro, bool isPerformed)
        {
            var addList = addProcs.ToList();

            // Gets all procedures in the database for this ListMacro
            var currentSps = new ListMacroProcedureFactory(objectContext)
                .Find("MacroUid = {0} and IsPerformed = {1}", macro.MacroUid, isPerformed)
                .Select(x => x.Map<MacroAddProceduresDto>()).ToList();

            // procedures to insert that match a procedure in the database. These correlate to Proc Ids already in
            // the DB and in the request. these can be ignored
            var intersections = addList.Intersect(currentSps, new MacroProcedureComparer()).ToList();

            // procedures that match
            intersections.ForEach(x =>
                {
                    // Matching here ignores case on ProcedureId; if Find returns null, Remove does
                    // nothing.
                    addList.Remove(addList.Find(add => add.ProcedureId.ToLower() == x.ProcedureId.ToLower()));
                    currentSps.Remove(currentSps.Find(curr => curr.ProcedureId.ToLower() == x.ProcedureId.ToLower()));

                });

            // add whats in the new list that weren't already saved
            foreach (MacroAddProceduresDto macroAddProcsDto in addList)
            {
                // New rows are only registered in the context; the caller's SaveChanges writes
                // them.
                ListMacroProcedure macroProcedure = objectContext.CreateObject<ListMacroProcedure>();
                macroProcedure.MacroUid = macro.MacroUid;
                macroProcedure.ProcedureUid = Guid.Parse(macroAddProcsDto.ProcedureId);
                macroProcedure.IsPerformed = isPerformed;
            }

            // remove whats in the database that doesn't exist in the new list
            currentSps.ForEach(x =>
                objectContext.GetObject<ListMacroProcedure>(Guid.Parse(x.Id))?.Delete());
        }

        /// <summary>
        /// Same sync as SaveProcs but keyed on LexicalCode, compared exactly, and covering all
        /// diagnoses of the macro with no flag split.
        /// </summary>
        protected void SaveDxs(ObjectContext objectContext, IEnumerable<MacroAddDxDto> addDxs, ListMacro macro)
        {
            var addList = addDxs.ToList();

            // Gets all diagnoses in the database for this ListMacro
            var currentDxs = new ListMacroDiagnosisFactory(objectContext)
                .Find("MacroUid = {0}", macro.MacroUid)
                .Select(x => x.Map<MacroAddDxDto>()).ToList();

            // diagnoses to insert that match a diagnosis in the database. These correlate to lexical codes already in
            // the DB and in the request. these can be ignored
            var intersections = addList.Intersect(currentDxs, new MacroDxComparer()).ToList();

            // diagnoses that match
            intersections.ForEach(x =>
            {
                addList.Remove(addList.Find(add => add.LexicalCode == x.LexicalCode));
                currentDxs.Remove(currentDxs.Find(curr => curr.LexicalCode == x.LexicalCode));
            });

            // add whats in the new list that weren't already saved
            foreach (MacroAddDxDto macroAddDxsDto in addList)
            {
                // Code10, description and lexical code are copied from the request; nothing else
                // on the row is set here.
                ListMacroDiagnosis macroDx = objectContext.CreateObject<ListMacroDiagnosis>();
                macroDx.MacroUid = macro.MacroUid;
                macroDx.Code10 = macroAddDxsDto.Code10;
                macroDx.CodeDescription = macroAddDxsDto.CodeDescription;
                macroDx.LexicalCode = macroAddDxsDto.LexicalCode;
            }

            // remove whats in the database that doesn't exist in the new list
            currentDxs.ForEach(x =>
                objectContext.GetObject<ListMacroDiagnosis>(Guid.Parse(x.Id))?.Delete());
        }

        /// <summary>
        /// Upserts one persistent text per editor name, patient and user. A macro named rtext must
        /// exist, since its MacroUid is read without a null check.
        /// </summary>
        public CommandResult<MacroActionValueDto> SetPersistentMacroText(ObjectContext context, Guid currentUserId, Guid patientId, string editorName, string text)
        {
            ListMacro rtextMacro = new ListMacroFactory(context).FindFirst("Name = {0}", "rtext");
            var macroActionValueDto = new MacroActionValueDto();
            macroActionValueDto.MacroResultId = rtextMacro.MacroUid;

            Patient patient = new PatientFactory(context).FindObject(patientId);
            // An unknown patient returns a Comment with a message and saves nothing.
            if (patient == null)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Comment;
                macroActionValueDto.Value = "Patient not found";
            }
            else
            {
                FetchSpecification fetchSpecification = new FetchSpecification
                {
                    Qualifier = Qualifier.Format("EditorContext = {0} and PatientUid = {1} and UserUid = {2}", editorName, patientId, currentUserId)
                };

                PersistentMacroTextFactory persistentMacroTextFactory = new PersistentMacroTextFactory(context);
                PersistentMacroText persistentMacroText = persistentMacroTextFactory.FindFirst(fetchSpecification);

                // When no row exists for this editor, patient and user, a new one is created with
                // those three keys so the next call finds it.
                if (persistentMacroText == null)
                {
                    persistentMacroText = persistentMacroTextFactory.CreateObject();
                    persistentMacroText.PatientUid = patientId;
                    persistentMacroText.EditorContext = editorName;
                    persistentMacroText.UserUid = currentUserId;
                }
                persistentMacroText.TextData = text;
                context.SaveChanges();

                // On success the saved text is echoed back with the Copy action.
                macroActionValueDto.Action = MacroActionValueDto.Actions.Copy;
                macroActionValueDto.Value = text;
            }

            return macroActionValueDto;
        }

        /// <summary>
        /// Appends the macro name and an exclamation mark, for example "No visit specified!" with
        /// macro Foo gives "No visit specified! for Foo!"; a null macro returns the message
        /// unchanged.
        /// </summary>
        private string CreateErrorText(string msg, ListMacro macro)
        {
            if (macro != null)
            {
                return $"{msg} {GetText(macro)}!";
            }
            else
            {
                return msg;
            }
        }

        private string GetText(ListMacro macro)
        {
            return macro == null ? $"Unknown Macro" : $"for {macro.Name}";
        }

        /// <summary>
        /// A null or whitespace name returns the message with nothing appended, so no trailing
        /// exclamation mark is added.
        /// </summary>
        private string CreateErrorText(string msg, string macroName)
        {
            if (!String.IsNullOrWhiteSpace(macroName))
            {
                return $"{msg} for {macroName}!";
            }
            else
            {
                return msg;
            }
        }

        /// <summary>
        /// Deletes only user-defined macros; a system macro gets an error entry and is kept. An id
        /// with no macro still returns success with the generic deleted message and no save.
        /// </summary>
        public CommandResult<MacroDeleteResultDto> DeleteMacro(ObjectContext objectContext, Guid macroId)
        {
            ListMacro macro = objectContext.GetObject<ListMacro>(macroId);
            MacroDeleteResultDto dto = new MacroDeleteResultDto() { Id = macroId.ToString(), Name = macro?.Name };

            if (macro != null)
            {
                if (!macro.IsUserDefined)
                {
                    dto.Errors.Add($"System Macro {dto.Name} can not be Deleted");
                    return CommandResult.Success(dto);
                }

                macro.Delete();
                objectContext.SaveChanges();
            }

            // The name captured before deletion is used, since the macro object may no longer be
            // usable afterwards.
            dto.Deleted.Add(dto.Name != null ? $"Macro {dto.Name} Deleted" : "Macro Deleted");

            return CommandResult.Success(dto);
        }
    }
}
