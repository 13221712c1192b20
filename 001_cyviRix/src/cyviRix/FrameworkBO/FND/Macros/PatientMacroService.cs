/*
 * Serves macro data for patients and visits. It looks up visits, patients and saved macro text,
 * and lists a user's macro definitions after running each one's preprocessor. It also computes a
 * macro's insertable value through an injected action activator and saves macro definitions with
 * their diagnosis and procedure links. Lookups that find nothing return an empty DTO as success,
 * while value and text requests report problems inside a MacroActionValueDto marked Failed.
 * SaveMacro stages link creates and deletes in the ObjectContext and commits everything with one
 * SaveChanges call, and two comparers drive the add/remove diffing.
 */
using AppService.Core.Models.FND.Macros;
using AppService.Core.Models.Macros;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using Neo.Core;
using Neo.Extensions;
using Neo.Framework;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Interfaces.FND.Macros;
using cyviRix.FrameworkBO.Macros;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.Prm.BusinessObject;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.FND.Macros
{
    public class PatientMacroService : MacroServiceBase, IPatientMacroService
    {
        /// <summary>
        /// Resolves and runs the action named by a macro's ActionAQN; only PerformMacroAction uses
        /// it.
        /// </summary>
        private readonly IFndMacroActionActivator fndMacroActionActivator;
        /// <summary>
        /// Runs a macro's PreProcessAQN; only PreProcessMacros uses it.
        /// </summary>
        private readonly IFndPreProcessorActivator fndPreProcessorActivator;
        private readonly ILogByAssemblyLogger logger;

        public PatientMacroService(
            IFndMacroActionActivator fndMacroActionActivator,
            IFndPreProcessorActivator fndPreProcessorActivator,
            ILogByAssemblyLogger logger)
        {
            this.fndMacroActionActivator = fndMacroActionActivator;
            this.fndPreProcessorActivator = fndPreProcessorActivator;
            this.logger = logger;
        }

        public CommandResult<MacroVisitDto> GetCurrentVisit(ObjectContext context, Guid? visitId)
        {
            // A missing id is a failure, unlike an id that matches no visit, which yields an empty
            // DTO below.
            if (visitId == null)
            {
                return CommandResult.Failure<MacroVisitDto>("");
            }

            Visit visit = new VisitFactory(context).FindObject(visitId);
            // The null-conditional map leaves null when no visit is found, and ??= then
            // substitutes an empty DTO, so a success result never carries null.
            MacroVisitDto macroVisitDto = visit?.Map<MacroVisitDto>();

            macroVisitDto ??= new MacroVisitDto();

            return CommandResult.Success<MacroVisitDto>(macroVisitDto);
        }

        public CommandResult<List<MacroDefinitionDto>> GetList(ObjectContext objectContext, Guid currentUserId, MacroGetDto macroGetDto)
        {
            // A visit counts as present only when VisitId is a non-empty string; a null
            // macroGetDto counts as no visit.
            bool hasVisit = !string.IsNullOrEmpty(macroGetDto?.VisitId);

            List<MacroDefinitionDto> macros = GetMacroDefinitionsByUserId(
               objectContext,
               currentUserId,
               hasVisit,
               true);

            // Preprocessing edits the list in place, so the returned list can hold more, fewer or
            // different macros than were loaded.
            PreProcessMacros(objectContext, macros, macroGetDto);

            return CommandResult.Success<List<MacroDefinitionDto>>(macros);
        }

        public CommandResult<MacroPatientDto> GetPatient(ObjectContext context, Guid patientId)
        {
            Patient patient = new PatientFactory(context).FindObject(patientId);

            // Uses the same empty-DTO fallback as GetCurrentVisit when the patient id matches
            // nothing.
            MacroPatientDto macroPatientDto = patient?.Map<MacroPatientDto>();

            macroPatientDto ??= new MacroPatientDto();

            return CommandResult.Success<MacroPatientDto>(macroPatientDto);
        }

        public CommandResult<List<PersistentMacroTextDto>> GetPersistentMacroTexts(ObjectContext context, Guid currentUserId, Guid patientId)
        {
            // The doubled braces in the interpolated string produce literal {0} and {1}
            // placeholders, which Find fills with the user and patient ids; every match is mapped,
            // so the list may be empty.
            List<PersistentMacroTextDto> result = new PersistentMacroTextFactory(context).Find($"UserUid = {{0}} and PatientUid = {{1}}", currentUserId, patientId)
                 .Select(x => x.Map<PersistentMacroTextDto>())
                 .ToList();

            return CommandResult.Success<List<PersistentMacroTextDto>>(result);
        }

        public CommandResult<MacroVisitDto> GetPreviousVisit(ObjectContext context, Guid patientId, Guid? visitId)
        {
            if (visitId == null)
            {
                return CommandResult.Failure<MacroVisitDto>("");
            }

            // FetchLimit 1 combined with VisitDate descending picks only the most recent matching
            // visit.
            FetchSpecification<Visit> fs = new FetchSpecification<Visit>
            {
                FetchLimit = 1
            };

            fs.AddSortOrdering("VisitDate", SortDirection.Descending);

            // Excludes the current visit and keeps only visits of the same patient; null is passed
            // as the VisitTypeUid argument.
            fs.Qualifier = Qualifier.Format($"VisitUid != {{0}} and PatientUid = {{1}} and VisitTypeUid = {{2}}", visitId, patientId, null);

            // If no other visit matches, visit stays null and the empty DTO below is returned as
            // success.
            Visit visit = new VisitFactory(context).FindFirst(fs);
            MacroVisitDto visitDto = visit?.Map<MacroVisitDto>();

            visitDto ??= new MacroVisitDto();

            return CommandResult.Success<MacroVisitDto>(visitDto);
        }

        /// <summary>
        /// Every failure is returned as a successful command whose DTO has Action Failed and a
        /// message in Value. The checks run in order: macro, visit id, then visit lookup.
        /// </summary>
        public CommandResult<MacroActionValueDto> GetValue(ObjectContext context, Guid currentUserId, string macroName, Guid macroResultId, IEnumerable<Guid> macroSelectionIds, Guid? visitId, string editorName)
        {
            MacroActionValueDto macroActionValueDto = new MacroActionValueDto
            {
                MacroResultId = macroResultId
            };

            ListMacro macro = new ListMacroFactory(context).FindObject(macroResultId);

            if (macro is null || string.IsNullOrEmpty(macro.ActionAQN))
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                // macro may be null here, and CreateErrorText then returns the message without a
                // name suffix.
                macroActionValueDto.Value = CreateErrorText("There is no macro content to insert", macro);
                // The log uses the string overload, so it names the macro by the caller's
                // macroName, which works even when macro is null.
                logger.Instance().Error(CreateErrorText("FndMacroService: Macro not found or no Action AQN defined", macroName));

                return CommandResult.Success<MacroActionValueDto>(macroActionValueDto);
            }

            if (!visitId.HasValue)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                macroActionValueDto.Value = CreateErrorText("No visit specified!", macro);
                // On this branch visitId has no value, so GetValueOrDefault logs Guid.Empty.
                logger.Instance().Error($"FndMacroService: {macroActionValueDto.Value} VisitUid {visitId.GetValueOrDefault()}");

                return CommandResult.Success<MacroActionValueDto>(macroActionValueDto);
            }

            Visit visit = context.GetObject<Visit>(visitId.Value);

            if (visit is null)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                macroActionValueDto.Value = CreateErrorText("Unable to locate visit!", macro);
                logger.Instance().Error($"FndMacroService: {macroActionValueDto.Value} VisitUid {visitId}");

                return CommandResult.Success<MacroActionValueDto>(macroActionValueDto);
            }

            // The patient comes from the loaded visit, not from the caller, so the action always
            // sees the visit's own patient.
            ActionValueParameters parms = new ActionValueParameters.Builder()
                .MacroUid(macroResultId)
                .MacroName(macroName)
                .CurrentUserUid(currentUserId)
                .PatientUid(visit.PatientUid)
                .SelectionUids(macroSelectionIds)
                .VisitUid(visitId.Value)
                .EditorName(editorName)
                .ActionAqn(macro.ActionAQN)
                .Build();

            // The DTO already carrying MacroResultId is passed on so that the failure paths can
            // fill it in.
            return PerformMacroAction(context, parms, macroActionValueDto);
        }

        public ListMacro SaveMacro(ObjectContext objectContext, MacroDefinitionDto macroDefinition)
        {
            ListMacro macro = GetOrCreateMacro(objectContext, macroDefinition.Id);

            // Shared macro fields are set first; the lines below then set the patient-specific
            // fields.
            UpdateCommonMacroData(objectContext, macroDefinition, macro);

            // Every macro saved through this service requires a patient.
            macro.PatientRequired = true;

            macro.DataContext = macroDefinition.DataContext;

            macro.DataSource = macroDefinition.DataSource;

            // Links are synced before SaveChanges. SPs are stored with IsPerformed true and SOs
            // with false, so each kind is diffed separately.
            SaveDxs(objectContext, macroDefinition.AddDxs, macro);
            SaveProcs(objectContext, macroDefinition.AddSPs, macro, true);
            SaveProcs(objectContext, macroDefinition.AddSOs, macro, false);

            macro.Goal = macroDefinition.Goal;

            // A visit is required if the macro reads visit data or adds any goal, diagnosis or
            // procedure. For example, a DataContext other than Visit, a DataSource other than
            // Visits and an empty Goal with one AddDxs entry still give VisitRequired true.
            if (macro.DataContext == ListMacro.DataContexts.Visit ||
                macro.DataSource == ListMacro.DataSources.Visits ||
                !string.IsNullOrEmpty(macroDefinition.Goal) ||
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

            // Commits the macro fields together with the link rows staged by SaveDxs and SaveProcs
            // in one call.
            objectContext.SaveChanges();

            return macro;
        }

        public CommandResult<MacroActionValueDto> SetPersistentMacroText(ObjectContext context, Guid currentUserId, Guid patientId, string editorName, string text)
        {
            // Persistent text is always reported under the macro named rtext, whose MacroUid
            // becomes the result id.
            ListMacro macro = new ListMacroFactory(context).FindFirst("Name = {0}", "rtext");

            MacroActionValueDto macroActionValueDto = new MacroActionValueDto
            {
                MacroResultId = macro.MacroUid
            };

            Patient patient = new PatientFactory(context).FindObject(patientId);

            if (patient == null)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                macroActionValueDto.Value = "Patient not found";
                // On this path nothing is saved, and the DTO is returned through its conversion to
                // CommandResult.
                return macroActionValueDto;
            }

            // Records are keyed by editor, patient and user together, so each user keeps one text
            // per patient per editor.
            FetchSpecification fs = new FetchSpecification
            {
                Qualifier = Qualifier.Format($"EditorContext = {{0}} and PatientUid = {{1}} and UserUid = {{2}}", editorName, patientId, currentUserId)
            };

            PersistentMacroTextFactory factory = new PersistentMacroTextFactory(context);
            PersistentMacroText persistentMacroText = factory.FindFirst(fs);

            // Works as an upsert: a record is created only when none matches, and an existing one
            // keeps its keys and has only TextData replaced.
            if (persistentMacroText == null)
            {
                persistentMacroText = factory.CreateObject();
                persistentMacroText.PatientUid = patientId;
                persistentMacroText.EditorContext = editorName;
                persistentMacroText.UserUid = currentUserId;
            }

            persistentMacroText.TextData = text;
            context.SaveChanges();

            // ToggleOn, with the saved text as Value, marks success for the caller.
            macroActionValueDto.Action = MacroActionValueDto.Actions.ToggleOn;
            macroActionValueDto.Value = text;

            return macroActionValueDto;
        }

        /// <summary>
        /// Diffs the requested diagnoses against those linked to the macro, by LexicalCode. For
        /// example, requested {A, B} and current {B, C} share B, so A is created, C is deleted and
        /// B is left untouched. Changes are only staged; the caller saves them.
        /// </summary>
        protected void SaveDxs(ObjectContext objectContext, IEnumerable<MacroAddDxDto> addDxs, ListMacro macro)
        {
            // Copied to a list so that items can be removed during the diff.
            List<MacroAddDxDto> addList = addDxs.ToList();

            List<MacroAddDxDto> currentDxs = new ListMacroDiagnosisFactory(objectContext)
                .Find($"MacroUid = {{0}}", macro.MacroUid)
                .Select(x => x.Map<MacroAddDxDto>())
                .ToList();

            // Intersect with MacroDxComparer matches on exact LexicalCode and yields each shared
            // code once.
            List<MacroAddDxDto> sharedDx = addList.Intersect(currentDxs, new MacroDxComparer()).ToList();

            // Removing one match per shared code leaves only additions in addList and only
            // removals in currentDxs; duplicate codes in either input keep their extra copies.
            sharedDx.ForEach(x =>
            {
                //Remove from both lists
                addList.Remove(addList.Find(add => add.LexicalCode == x.LexicalCode));
                currentDxs.Remove(currentDxs.Find(curr => curr.LexicalCode == x.LexicalCode));
            });

            foreach (MacroAddDxDto item in addList)
            {
                // New link rows exist only in the context until the caller's SaveChanges.
                ListMacroDiagnosis listMacroDiagnosis = objectContext.CreateObject<ListMacroDiagnosis>();
                listMacroDiagnosis.MacroUid = macro.MacroUid;
                listMacroDiagnosis.Code10 = item.Code10;
                listMacroDiagnosis.CodeDescription = item.CodeDescription;
                listMacroDiagnosis.LexicalCode = item.LexicalCode;
            }

            currentDxs.ForEach(x =>
            {
                // The link's Id is parsed as a Guid, and a link that no longer resolves is skipped
                // by the ?. operator.
                objectContext.GetObject<ListMacroDiagnosis>(Guid.Parse(x.Id))?.Delete();
            });
        }

        /// <summary>
        /// Replaces each macro that has a PreProcessAQN with whatever its preprocessor returns. For
        /// example, [A, B, C] where B returns [B1, B2] becomes [A, C, B1, B2].
        /// </summary>
        private void PreProcessMacros(ObjectContext objectContext, List<MacroDefinitionDto> macros, MacroGetDto macroGetDto)
        {
            // Walking backward keeps RemoveAt(i) from shifting unvisited items, and results
            // appended at the end lie past i, so they are not preprocessed in this pass.
            for (int i = macros.Count - 1; i >= 0; i--)
            {
                //preprocess
                MacroDefinitionDto macroDefinition = macros[i];
                if (!string.IsNullOrEmpty(macroDefinition.PreProcessAQN))
                {
                    List<MacroDefinitionDto> result = null;

                    // A throwing preprocessor is treated as returning an empty list, which removes
                    // its macro.
                    try
                    {
                        result = fndPreProcessorActivator.PreProcess(objectContext, macroDefinition, macroGetDto);
                    }
                    catch (Exception)
                    {
                        //ignore
                        result = new List<MacroDefinitionDto>();
                    }

                    // A null result keeps the original macro in place; an empty list removes it.
                    if (result != null)
                    {
                        macros.RemoveAt(i);
                        macros.AddRange(result);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the activator's DTO as is when present. Otherwise, or when the activator throws,
        /// the supplied DTO is marked Failed with a message naming the macro.
        /// </summary>
        private CommandResult<MacroActionValueDto> PerformMacroAction(ObjectContext context, ActionValueParameters valueParameters, MacroActionValueDto macroActionValueDto)
        {
            try
            {
                MacroActionValueDto result = fndMacroActionActivator.GetMacroActionValue(context, valueParameters);

                if (result != null)
                {
                    return result;
                }
                else
                {
                    macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                    macroActionValueDto.Value = CreateErrorText("There is no macro content to insert", valueParameters.MacroName);

                    return macroActionValueDto;
                }
            }
            catch (NotImplementedException feex)
            {
                // NotImplementedException is caught first but is handled and logged the same way
                // as any other exception below.
                macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                macroActionValueDto.Value = CreateErrorText("Unable to get value " + feex.Message, valueParameters.MacroName);
                logger.Instance().Error($"PerformMacroAction: {macroActionValueDto.Value}", feex);

                return CommandResult.Success<MacroActionValueDto>(macroActionValueDto);
            }
            catch (Exception ex)
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.Failed;
                // The exception text goes into Value; for example, message Boom and macro Foo give
                // "Unable to get value Boom for Foo!".
                macroActionValueDto.Value = CreateErrorText("Unable to get value " + ex.Message, valueParameters.MacroName);
                logger.Instance().Error($"PerformMacroAction: {macroActionValueDto.Value}", ex);

                return CommandResult.Success<MacroActionValueDto>(macroActionValueDto);
            }
        }

        /// <summary>
        /// Uses the same diff as SaveDxs but for procedures. Matching is by ProcedureId ignoring
        /// case, and only links whose IsPerformed equals isPerformed are considered, so performed
        /// and ordered sets never affect each other.
        /// </summary>
        private void SaveProcs(ObjectContext objectContext, IEnumerable<MacroAddProceduresDto> addProcs, ListMacro macro, bool isPerformed)
        {
            List<MacroAddProceduresDto> addList = addProcs.ToList();

            List<MacroAddProceduresDto> currentSps = new ListMacroProcedureFactory(objectContext)
                .Find($"MacroUid = {{0}} and IsPerformed = {{1}}", macro.MacroUid, isPerformed)
                .Select(x => x.Map<MacroAddProceduresDto>())
                .ToList();

            List<MacroAddProceduresDto> sharedSp = addList.Intersect(currentSps, new MacroProcedureComparer()).ToList();

            // Both ids are lowercased so that these lookups agree with MacroProcedureComparer.
            sharedSp.ForEach(x =>
            {
                //Remove from both lists
                addList.Remove(addList.Find(add => add.ProcedureId.ToLower() == x.ProcedureId.ToLower()));
                currentSps.Remove(currentSps.Find(curr => curr.ProcedureId.ToLower() == x.ProcedureId.ToLower()));
            });

            foreach (MacroAddProceduresDto item in addList)
            {
                ListMacroProcedure listMacroProcedure = objectContext.CreateObject<ListMacroProcedure>();
                listMacroProcedure.MacroUid = macro.MacroUid;
                // ProcedureId must be a Guid string, because Guid.Parse throws otherwise.
                listMacroProcedure.ProcedureUid = Guid.Parse(item.ProcedureId);
                listMacroProcedure.IsPerformed = isPerformed;
            }

            currentSps.ForEach(x =>
            {
                objectContext.GetObject<ListMacroProcedure>(Guid.Parse(x.Id))?.Delete();
            });
        }

        /// <summary>
        /// For a macro named Foo this gives "msg for Foo!"; with no macro it gives just msg.
        /// </summary>
        private string CreateErrorText(string msg, ListMacro macro)
        {
            if (macro is not null)
            {
                return $"{msg} " + GetText(macro) + "!";
            }
            return msg;
        }

        /// <summary>
        /// Returns "for " plus the macro's Name, the fragment CreateErrorText inserts; a null macro
        /// gives "Unknown Macro".
        /// </summary>
        private string GetText(ListMacro macro)
        {
            if (macro is null)
            {
                return "Unknown Macro";
            }

            return "for " + macro.Name;
        }

        /// <summary>
        /// A null or whitespace-only name gives the bare message. Otherwise, "There is no macro
        /// content to insert" with Foo becomes "There is no macro content to insert for Foo!".
        /// </summary>
        private string CreateErrorText(string msg, string macroName)
        {
            if (!string.IsNullOrWhiteSpace(macroName))
            {
                return $"{msg} for " + macroName + "!";
            }

            return msg;
        }
    }

    /// <summary>
    /// Treats procedures as equal when their ProcedureId strings match ignoring case; SaveProcs
    /// uses it in Intersect.
    /// </summary>
    public class MacroProcedureComparer : IEqualityComparer<MacroAddProceduresDto>
    {
        public bool Equals(MacroAddProceduresDto x, MacroAddProceduresDto y)
        {
            // Any null argument is unequal, even when both arguments are null.
            if (x == null || y == null)
            {
                return false;
            }

            return x.ProcedureId.ToLower() == y.ProcedureId.ToLower();
        }

        public int GetHashCode(MacroAddProceduresDto obj)
        {
            if (obj == null)
            {
                return 0;
            }

            // Hashes the lowercased id, so ids that differ only in case hash alike, which keeps
            // hashing consistent with Equals.
            return obj.ProcedureId.ToLower().GetHashCode();
        }
    }

    /// <summary>
    /// Treats diagnoses as equal by exact, case-sensitive LexicalCode; SaveDxs uses it in
    /// Intersect.
    /// </summary>
    public class MacroDxComparer : IEqualityComparer<MacroAddDxDto>
    {
        public bool Equals(MacroAddDxDto x, MacroAddDxDto y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            return x.LexicalCode == y.LexicalCode;
        }

        public int GetHashCode(MacroAddDxDto obj)
        {
            if (obj == null)
            {
                return 0;
            }

            return obj.LexicalCode.GetHashCode();
        }
    }

    /// <summary>
    /// Parameter bag for a macro action, filled through the nested Builder. UserUid and ActionAqn
    /// have private setters, so only the builder can set them.
    /// </summary>
    public class ProcessMacroActionParameters
    {
        public Guid DxUid { get; set; }
        public Guid MacroUid { get; set; }
        public Guid UserUid { get; private set; }
        public Guid PatientUid { get; set; }
        public IEnumerable<Guid> SelectionUids { get; set; }
        public Guid VisitUid { get; set; }
        public string ActionAqn { get; private set; }
        public string MacroName { get; set; }

        /// <summary>
        /// Each setter stores one value and returns the builder for chaining; anything left unset
        /// stays Guid.Empty or null in the result.
        /// </summary>
        public class Builder
        {
            private Guid macroUid;
            private Guid userUid;
            private Guid patientUid;
            private IEnumerable<Guid> selectionUids;
            private Guid visitUid;
            private Guid dxUid;
            private string actionAqn;
            private string macroName;

            public Builder MacroUid(Guid value)
            {
                macroUid = value;
                return this;
            }

            public Builder UserUid(Guid value)
            {
                userUid = value;
                return this;
            }

            public Builder PatientUid(Guid value)
            {
                patientUid = value;
                return this;
            }

            public Builder SelectionUids(IEnumerable<Guid> value)
            {
                selectionUids = value;
                return this;
            }

            public Builder VisitUid(Guid value)
            {
                visitUid = value;
                return this;
            }

            public Builder DxUid(Guid value)
            {
                dxUid = value;
                return this;
            }

            public Builder ActionAqn(string value)
            {
                actionAqn = value;
                return this;
            }

            public Builder MacroName(string value)
            {
                macroName = value;
                return this;
            }

            public ProcessMacroActionParameters Build()
            {
                return Create(this);
            }

            /// <summary>
            /// Lets a Builder be assigned directly to a ProcessMacroActionParameters variable
            /// without calling Build. Both paths go through Create, so each conversion makes a new
            /// instance.
            /// </summary>
            public static implicit operator ProcessMacroActionParameters(Builder builder)
            {
                return Create(builder);
            }

            private static ProcessMacroActionParameters Create(Builder builder)
            {
                return new ProcessMacroActionParameters
                {
                    MacroUid = builder.macroUid,
                    UserUid = builder.userUid,
                    PatientUid = builder.patientUid,
                    SelectionUids = builder.selectionUids,
                    VisitUid = builder.visitUid,
                    DxUid = builder.dxUid,
                    ActionAqn = builder.actionAqn,
                    MacroName = builder.macroName
                };
            }
        }
    }
}
