/*
 * Serves macro data to a text editor: it lists the macros a user may see, resolves a macro's value
 * for a visit, and saves macro definitions and per-patient persisted text. The public reads wrap
 * their results in a successful CommandResult and substitute an empty DTO when the record is
 * missing. GetValue reports failures as SetText messages rather than failed commands. GetValue
 * dispatches on the macro name to private helpers that fill one shared MacroActionValueDto in
 * place. SaveMacro updates a ListMacro, syncs its diagnosis and procedure rows by set difference,
 * and then commits once. The text that SetPersistentMacroText stores under an editor, patient and
 * user key is what GetRTextValue reads back under that same key.
 */
using AppService.Core.Models.FND.Macros;
using AppService.Core.Models.Macros;
using AppService.Frameworks.Core;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.Prm.BusinessObject;
using Neo.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Core.Qualifiers;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// Class FndMacroService.
    /// Implements the <see cref="IFndMacroService" />
    /// </summary>
    /// <seealso cref="IFndMacroService" />
    public class FndMacroService : IFndMacroService
    {
        /// <summary>
        /// The get current visit
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="visitId">The visit id.</param>
        /// <returns>CommandResult&lt;MacroVisitDto&gt;.</returns>
        public CommandResult<MacroVisitDto> GetCurrentVisit(ObjectContext context, Guid visitId)
        {
            // A visit that is not found falls through to an empty DTO, so the result is still
            // Success and callers must detect a missing visit from the DTO's default values.
            var result = new VisitFactory(context)
                .FindObject(visitId)?.Map<MacroVisitDto>() ?? new MacroVisitDto();

            return CommandResult<MacroVisitDto>.Success( result );
        }

        /// <summary>
        /// Gets the list.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <returns>CommandResult&lt;List&lt;MacroDefinitionDto&gt;&gt;.</returns>
        public CommandResult<List<MacroDefinitionDto>> GetList( ObjectContext objectContext, Guid currentUserId )
        {
            // The user's group memberships decide which macros are visible; a user with no
            // membership rows falls back to the groups named Common and System.
            var groupUsers = new RelMacroGroupUserFactory( objectContext ).Find( "UserUid = {0}", currentUserId );

            // Inactive macros are excluded in both branches below.
            var qualifier = new FluentDynamicQualifier()
                .AppendCondition( "Inactive", false );

            if ( groupUsers.Any() )
            {
                // Example: a user who belongs to groups A and B gets the active macros whose
                // MacroGroupUid is A or B.
                qualifier.AppendInCondition( "MacroGroupUid", groupUsers.Select( x => x.MacroGroupUid ).ToArray() );
            }
            else
            {
                qualifier.AppendInCondition( "MacroGroup.Name", new List<string> { "Common", "System" } );
            }

            // The spans name the diagnosis and procedure relations to fetch along with each macro.
            var spec = new FetchSpecification( ObjectContext.EntityMapFactory.GetMap( typeof( ListMacro ) ) )
            {
                Qualifier = qualifier.Qualifier,
                Spans = new[] { "ListMacroDiagnosis", "ListMacroProcedure" }
            };

            var macros = objectContext.GetObjects<ListMacro>( spec );

            var result = macros.Select( x => x.Map<MacroDefinitionDto>() ).ToList();
            return CommandResult<List<MacroDefinitionDto>>.Success( result );
        }

        /// <summary>
        /// The get patient
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="patientId">The patient id.</param>
        /// <returns>CommandResult&lt;MacroPatientDto&gt;.</returns>
        public CommandResult<MacroPatientDto> GetPatient( ObjectContext context, Guid patientId )
        {
            var result = new PatientFactory( context )
                .FindObject( patientId )?.Map<MacroPatientDto>() ?? new MacroPatientDto();

            return CommandResult<MacroPatientDto>.Success( result );
        }

        /// <summary>
        /// The get persistent macro texts
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="currentUserId">The current user Id.</param>
        /// <param name="patientId">The patient Id.</param>
        /// <returns>CommandResult&lt;List&lt;PersistentMacroTextDto&gt;&gt;.</returns>
        public CommandResult<List<PersistentMacroTextDto>> GetPersistentMacroTexts( ObjectContext context, Guid currentUserId, Guid patientId )
        {

            // This returns the stored texts for this user and patient across every editor context;
            // finding none gives an empty list, still as Success.
            var result = new PersistentMacroTextFactory( context )
                .Find( "UserUid = {0} and PatientUid = {1}", currentUserId, patientId )
                .Select( x => x.Map<PersistentMacroTextDto>() ).ToList();
            return CommandResult<List<PersistentMacroTextDto>>.Success( result );
        }

        /// <summary>
        /// The get previous visit
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="patientId">The patient id.</param>
        /// <param name="visitId">The visit id.</param>
        /// <returns>CommandResult&lt;MacroVisitDto&gt;.</returns>
        public CommandResult<MacroVisitDto> GetPreviousVisit(ObjectContext context, Guid patientId, Guid visitId)
        {
            // FetchLimit 1 with a descending VisitDate sort picks the single most recent visit
            // that matches the qualifier and is not visitId.
            var fetch = new FetchSpecification<Visit>() { FetchLimit = 1 };
            fetch.AddSortOrdering("VisitDate", SortDirection.Descending);
            fetch.Qualifier = Qualifier.Format("VisitUid != {0} and PatientUid = {1} and VisitTypeUid = {2}", visitId, patientId, null);
          
            var visit = new VisitFactory(context).FindFirst(fetch);

            var result = visit?.Map<MacroVisitDto>() ?? new MacroVisitDto();
            return CommandResult<MacroVisitDto>.Success( result );
        }

        /// <summary>
        /// The get value
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="currentUserId">The current user Id.</param>
        /// <param name="macroResultId">The macro Id.</param>
        /// <param name="visitId">The visit Id.</param>
        /// <param name="editorName">The editor name.</param>
        /// <returns>CommandResult&lt;MacroActionValueDto&gt;.</returns>
        public CommandResult<MacroActionValueDto> GetValue(ObjectContext context, Guid currentUserId, Guid macroResultId, Guid visitId, string editorName)
        {
            // MacroResultId echoes the requested id even when no macro with that id exists.
            var result = new MacroActionValueDto {MacroResultId = macroResultId};

            var macro = new ListMacroFactory(context).FindObject(macroResultId);
            var visit = context.GetObject<Visit>( visitId );
            
            // A missing visit ends the call with a SetText message, but the command still reports
            // Success.
            if ( visit == null )
            {
                result.Action = MacroActionValueDto.Actions.SetText;
                result.Value = CreateErrorText("Unable to locate visit!", macro);
                return CommandResult<MacroActionValueDto>.Success( result );
            }

            try
            {
                // When the macro is not found, no branch runs, and the result returns with only
                // MacroResultId set.
                if (macro != null)
                {
                    // Dispatch by name: "date" only asks the client for a date control and sets no
                    // Value, "same" copies a configured property value, "rtext" inserts saved
                    // persistent text, and any other name yields a SetText message.
                    if (macro.Name == "date")
                    {
                        result.Action = MacroActionValueDto.Actions.ShowDateControl;
                    }
                    else if (macro.Name == "same")
                    {
                        GetSameValue(context, macro, visit, editorName, result);
                    }
                    else if (macro.Name == "rtext")
                    {
                        GetRTextValue(context, macro, visit, currentUserId, editorName, result);
                    }
                    else
                    {
                        result.Action = MacroActionValueDto.Actions.SetText;
                        result.Value = CreateErrorText("There is no macro content to insert", macro);
                    }
                }

                return CommandResult<MacroActionValueDto>.Success(result);
            }
            catch ( Exception e )
            {
                // Exceptions from the helpers become a SetText message carrying the exception
                // text, so this path also returns Success.
                result.Action = MacroActionValueDto.Actions.SetText;
                result.Value = CreateErrorText("Unable to get value for macro " + e.Message, null);
                return CommandResult<MacroActionValueDto>.Success(result);

            }
        }

        /// <summary>
        /// Saves the macro.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="macroDefinition">The macro definition.</param>
        /// <returns>ListMacro.</returns>
        public ListMacro SaveMacro( ObjectContext objectContext, MacroDefinitionDto macroDefinition )
        {
            // A null, empty or Guid.Empty Id creates a new macro; any other Id goes through
            // Guid.Parse, which throws on malformed text.
            var macro = string.IsNullOrEmpty( macroDefinition.Id ) || macroDefinition.Id == Guid.Empty.ToString()
                ? objectContext.CreateObject<ListMacro>()
                : objectContext.GetObject<ListMacro>( Guid.Parse( macroDefinition.Id ) );

            // An Id that names no stored macro also produces a new object instead of an error.
            if ( macro == null )
                macro = objectContext.CreateObject<ListMacro>();

            macro.Name = macroDefinition.Name;
            macro.Description = macroDefinition.Description;
            macro.Text = macroDefinition.Text;
            macro.DataContext = macroDefinition.DataContext;
            macro.DataSource = macroDefinition.DataSource;
            // MacroGroup must be present and hold a parseable id, or this throws before anything
            // is saved.
            macro.MacroGroupUid = Guid.Parse( macroDefinition.MacroGroup.MacroGroupId );

            // Only newly created macros are forced active; existing macros keep their current
            // Inactive flag.
            if ( macro.IsCreated )
                macro.Inactive = false;

            // Child rows are synced before SaveChanges, so field edits, child inserts and child
            // deletes commit together; AddSPs are stored as performed and AddSOs as not performed.
            SaveDxs( objectContext, macroDefinition.AddDxs, macro );
            SaveProcs( objectContext, macroDefinition.AddSPs, macro, true );
            SaveProcs( objectContext, macroDefinition.AddSOs, macro, false );

            macro.Goal = macroDefinition.Goal;
            objectContext.SaveChanges();

            return macro;
        }

        /// <summary>
        /// Saves the procs.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="addProcs">The add procs.</param>
        /// <param name="macro">The macro.</param>
        /// <param name="isPerformed">if set to <c>true</c> [is performed].</param>
        protected void SaveProcs( ObjectContext objectContext, IEnumerable<MacroAddProceduresDto> addProcs, ListMacro macro, bool isPerformed )
        {
            // The sync removes each match found by MacroProcedureComparer from both lists, so
            // addList ends up holding the inserts and currentSps the deletions. Example: stored
            // {P1, P2} and incoming {P2, P3} create P3, delete P1 and leave P2 untouched.
            var addList = addProcs.ToList();
            // Only stored rows with the same IsPerformed flag are compared, so the performed and
            // non-performed procedure sets of one macro sync independently.
            var currentSps = new ListMacroProcedureFactory( objectContext ).Find( "MacroUid = {0} and IsPerformed = {1}", macro.MacroUid, isPerformed ).Select( x => x.Map<MacroAddProceduresDto>() ).ToList();
            var duplicates = addList.Intersect( currentSps, new MacroProcedureComparer() ).ToList();

            duplicates.ForEach( x =>
            {
                // Removal matches ProcedureId without regard to case, and List.Remove drops only
                // the first matching entry in each list.
                addList.Remove( addList.Find( add => add.ProcedureId.ToLower() == x.ProcedureId.ToLower() ) );
                currentSps.Remove( currentSps.Find( curr => curr.ProcedureId.ToLower() == x.ProcedureId.ToLower() ) );
            });

            foreach ( var result in addList )
            {
                var proc = objectContext.CreateObject<ListMacroProcedure>();
                proc.MacroUid = macro.MacroUid;
                // ProcedureId must be a Guid string; a parse failure throws and leaves the earlier
                // creations in the context uncommitted.
                proc.ProcedureUid = Guid.Parse( result.ProcedureId );
                proc.IsPerformed = isPerformed;
            }

            currentSps.ForEach( x =>
            {
                // Rows are deleted by the mapped Id, and an Id that no longer resolves is skipped.
                var proc = objectContext.GetObject<ListMacroProcedure>( Guid.Parse( x.Id ) );
                proc?.Delete();
            } );
        }

        /// <summary>
        /// Saves the Dx.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="addDxs">The add Dx.</param>
        /// <param name="macro">The macro.</param>
        protected void SaveDxs(ObjectContext objectContext, IEnumerable<MacroAddDxDto> addDxs, ListMacro macro )
        {
            // This follows the same sync as SaveProcs but for diagnoses. Example: stored {A, B}
            // and incoming {B, C} create C, delete A and keep B.
            var addList = addDxs.ToList();
            var currentDxs = new ListMacroDiagnosisFactory( objectContext ).Find( "MacroUid = {0}", macro.MacroUid ).Select(x => x.Map<MacroAddDxDto>()).ToList();
            var duplicates = addList.Intersect( currentDxs, new MacroDxComparer() ).ToList();

            duplicates.ForEach( x =>
            {
                // Removal here compares LexicalCode exactly, which is case-sensitive.
                addList.Remove( addList.Find( add => add.LexicalCode == x.LexicalCode ) );
                currentDxs.Remove( currentDxs.Find(curr => curr.LexicalCode == x.LexicalCode));
            });

            foreach ( var result in addList )
            {
                // A new diagnosis copies the code, description and lexical code from the incoming
                // DTO.
                var diag = objectContext.CreateObject<ListMacroDiagnosis>();
                diag.MacroUid = macro.MacroUid;
                diag.Code10 = result.Code10;
                diag.CodeDescription = result.CodeDescription;
                diag.LexicalCode = result.LexicalCode;
            }

            currentDxs.ForEach( x =>
            {
                var diag = objectContext.GetObject<ListMacroDiagnosis>( Guid.Parse( x.Id ) );
                diag?.Delete();
            } );
        }

        /// <summary>
        /// The set persistent macro text.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="currentUserId">The current user id.</param>
        /// <param name="patientId">The patient id.</param>
        /// <param name="editorName">The editor name.</param>
        /// <param name="text">The text.</param>
        /// <returns>CommandResult&lt;MacroActionValueDto&gt;.</returns>
        public CommandResult<MacroActionValueDto> SetPersistentMacroText(ObjectContext context, Guid currentUserId, Guid patientId, string editorName,
            string text)
        {
            // Persisted text is tied to the macro named "rtext", whose id is returned as
            // MacroResultId.
            var macro = new ListMacroFactory(context).FindFirst("Name = {0}", "rtext");
            var result = new MacroActionValueDto {MacroResultId = macro.MacroUid};

            var patient = new PatientFactory(context).FindObject(patientId);
            // An unknown patient returns a message as Success, and nothing is written.
            if (patient == null)
            {
                result.Action = MacroActionValueDto.Actions.SetText;
                result.Value = "Patient not found";
                return CommandResult<MacroActionValueDto>.Success(result);
            }

            // Rows are keyed by editor, patient and user; the first match is updated, and if none
            // exists a new row is created with that key.
            var fetchSpec = new FetchSpecification
            {
                Qualifier = Qualifier.Format("EditorContext = {0} and PatientUid = {1} and UserUid = {2}", editorName, patientId, currentUserId)
            };

            var factory = new PersistentMacroTextFactory(context);
            var pmacro = factory.FindFirst(fetchSpec);
            if (pmacro == null)
            {
                pmacro = factory.CreateObject();
                pmacro.PatientUid = patientId;
                pmacro.EditorContext = editorName;
                pmacro.UserUid = currentUserId;
            }
            // TextData is overwritten whole, so the last save for a key wins.
            pmacro.TextData = text;

            context.SaveChanges();

            // The client receives CloseAppWindow together with the text that was just saved.
            result.Action = MacroActionValueDto.Actions.CloseAppWindow;
            result.Value = text;

            return CommandResult<MacroActionValueDto>.Success(result);
        }

        private void GetSameValue(ObjectContext objectContext, ListMacro macro, Visit visit, string editorName, MacroActionValueDto macroActionValueDto)
        {
            // The editor's configuration, looked up by name, supplies the data source and the
            // property path to read.
            var textEditor = new ListTextEditorFactory(objectContext).FindFirst("Name = {0}", editorName);
            if (textEditor != null )
            {
                if (textEditor.DataSource == ListTextEditor.DataSources.LocalVisit)
                {
                    // For LocalVisit the path is read from the visit's patient; a null value
                    // becomes an empty string.
                    macroActionValueDto.Value = visit.Patient.GetPropertyPath(textEditor.PropertyPath, false)?.ToString() ?? "";
                    macroActionValueDto.Action = MacroActionValueDto.Actions.InsertText;
                }
                else if (textEditor.DataSource == ListTextEditor.DataSources.PatientVisit)
                {
                    // For PatientVisit the same path is read from the patient's most recent visit
                    // other than this one, or becomes an empty string if there is no such visit.
                    var fetch = new FetchSpecification<Visit>() { FetchLimit = 1 };
                    fetch.AddSortOrdering("VisitDate", SortDirection.Descending);
                    fetch.Qualifier = Qualifier.Format("VisitUid != {0} and PatientUid = {1}", visit.VisitUid, visit.PatientUid);
                    var priorVisit = new VisitFactory(objectContext).FindFirst(fetch);

                    macroActionValueDto.Value = priorVisit?.GetPropertyPath(textEditor.PropertyPath, false)?.ToString() ?? "";
                    macroActionValueDto.Action = MacroActionValueDto.Actions.InsertText;
                }
                else
                {
                    // Any other data source yields a SetText message instead of inserted text.
                    macroActionValueDto.Action = MacroActionValueDto.Actions.SetText;
                    macroActionValueDto.Value = CreateErrorText("There is no macro content to insert", macro);
                }
            }
            else
            {
                macroActionValueDto.Action = MacroActionValueDto.Actions.SetText;
                macroActionValueDto.Value = CreateErrorText("Text Editor path not found", macro );
            }
        }

        private void GetRTextValue(ObjectContext objectContext, ListMacro macro, Visit visit, Guid currentUserId, string editorName, MacroActionValueDto macroActionValueDto)
        {
            // This uses the same key as SetPersistentMacroText, with the patient taken from the
            // visit, so text saved there is found here.
            var fetchSpec = new FetchSpecification
            {
                Qualifier = Qualifier.Format("EditorContext = {0} and PatientUid = {1} and UserUid = {2}", editorName, visit.PatientUid, currentUserId)
            };

            var pmacro = new PersistentMacroTextFactory(objectContext).FindFirst(fetchSpec);
            if (pmacro != null)
            {
                macroActionValueDto.Value = pmacro.TextData;
                macroActionValueDto.Action = MacroActionValueDto.Actions.InsertText;
            }
            else
            {
                macroActionValueDto.Value = CreateErrorText( "There is no macro content to insert", macro);
                macroActionValueDto.Action = MacroActionValueDto.Actions.SetText;
            }
        }

        /// <summary>
        /// Example: ("X", null) returns "X Unknown Macro!", while a non-null macro returns "X"
        /// unchanged.
        /// </summary>
        private string CreateErrorText(string msg, ListMacro macro)
        {
            if (macro == null)
                return msg + " " + GetText(macro) + "!";

            return msg;
        }

        private string GetText(ListMacro macro)
        {
            if (macro == null)
                return "Unknown Macro";

            return "for " + macro.Name;
        }
    }
}
