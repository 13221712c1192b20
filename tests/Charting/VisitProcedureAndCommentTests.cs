/*
 * Each test starts the host and initializes a container scope with its database connection. It
 * saves seed data built on OpenVisit, and only then calls one service from the scope. Results are
 * read back through fresh contexts, so only saved state is checked.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.FND.DST;
using AppService.Core.Models.FND.VisitAssessment;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Users.Settings;
using AppService.Core.Models.VisitProcedures;
using cyviRix.Framework.Context;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.FND;
using cyviRix.FrameworkBO.Services.AucCsdm;
using cyviRix.FrameworkBO.Services.AucCsdm.Actions;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using FrameworkBO.Server.Interfaces.Assessments;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Charting
{
    /// <summary>
    /// The visit's procedures and comment through the services a scope of the start's container builds: an assessment
    /// form's linked procedure is added to the visit once and removed again; an AUC procedure made from an ordered one
    /// keeps its modifiers and units; a diagnosis plan written in decision support is kept on the visit comment
    /// (completing the note, which merges it into the patient instructions, runs the stored procedure
    /// hl7GetImmzAccessionNumber and needs SQL Server).
    /// </summary>
    [Collection("Start")]
    public class VisitProcedureAndCommentTests
    {
        /// <summary>
        /// Builds a visit with a new patient and provider and a fixed visit date, not marked
        /// completed. Nothing is saved here; callers save the context themselves.
        /// </summary>
        static Visit OpenVisit(ObjectContext oc)
        {
            Visit visit = new VisitFactory(oc).CreateObject();
            visit.PatientUid = new PatientFactory(oc).CreateObject().PatientUid;
            visit.ProviderUid = new ProviderFactory(oc).CreateObject().ProviderUid;
            visit.VisitDate = new DateTime(2026, 6, 1);
            return visit;
        }

        [Fact]
        public void AssessmentProcedureIsAddedOnceAndRemoved()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = OpenVisit(oc);
                ListProcedure screening = new ListProcedureFactory(oc).CreateObject();
                screening.Code = "96127";
                screening.ShortDescription = "Brief emotional assessment";
                RelFormLayoutProcedure link = new RelFormLayoutProcedureFactory(oc).CreateObject();
                // The form layout uid is new and used only by this link, so the service can find
                // exactly this procedure for it.
                link.FormLayoutUid = Guid.NewGuid();
                link.ProcedureUid = screening.ProcedureUid;
                oc.SaveChanges();

                var service = scope.GetService<IAssessmentProceduresService>();
                var user = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "nurse" };
                // Each call works in its own context, loads the visit into it and saves it
                // afterwards. That way the second call sees what the first one stored.
                Func<AssessmentMoveForwardResultDto> add = () =>
                {
                    var work = new ObjectContext();
                    var result = service.AddProcedures(work, new AddAssessmentProcedureParams
                    {
                        Visit = work.GetObject<Visit>(visit.VisitUid), FormLayoutUid = link.FormLayoutUid,
                        CurrentUser = user, CurrentUserSettings = new CurrentUserSettingsDto()
                    }, new AssessmentMoveForwardResultDto());
                    work.SaveChanges();
                    return result;
                };
                // The message for an added procedure reads "SP (code) short description", built
                // from the list procedure's code and ShortDescription.
                Assert.Equal("SP (96127) Brief emotional assessment", add().SPsAddedMessages.Single());
                // A second run finds the procedure already on the visit, so it adds no message and
                // reports no error.
                AssessmentMoveForwardResultDto again = add();
                Assert.Empty(again.SPsAddedMessages);
                Assert.Empty(again.Errors);
                // Single proves only one visit procedure exists after both runs. It is stored as
                // performed, with the list procedure's code.
                VisitProcedure added = new VisitProcedureFactory(new ObjectContext()).Find("VisitUid = {0}", visit.VisitUid).Single();
                Assert.True(added.IsPerformed);
                Assert.Equal("96127", added.Code);

                var removal = new ObjectContext();
                var deleted = new AssessmentDeleteResultDto();
                // Removal is keyed by the same form layout uid that added the procedure.
                service.DeleteProcedures(removal, new DeleteAssessmentProcedureParams
                {
                    Visit = removal.GetObject<Visit>(visit.VisitUid), FormLayoutUid = link.FormLayoutUid, CurrentUser = user
                }, deleted);
                removal.SaveChanges();
                Assert.True(deleted.ProcedureDeleted);
                // The procedure can still be loaded and carries the delete flag, so removal marks
                // the row rather than dropping it.
                Assert.True(new ObjectContext().GetObject<VisitProcedure>(added.VisitProcedureUid).IsDelete);
            }
        }

        [Fact]
        public void DecisionSupportPlanIsKeptOnTheVisitComment()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = OpenVisit(oc);
                VisitDiagnosis hypertension = new VisitDiagnosisFactory(oc).CreateObject();
                hypertension.VisitUid = visit.VisitUid;
                hypertension.Code10 = "I10";
                // The comment must exist beforehand, because the plan is written onto it.
                VisitComment comment = new VisitCommentFactory(oc).CreateObject();
                comment.VisitUid = visit.VisitUid;
                // An otherwise empty tile configuration, saved only so its uid can be passed to
                // the service.
                ListDxTileConfiguration tile = oc.CreateObject<ListDxTileConfiguration>();
                oc.SaveChanges();
                var user = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "doctor" };

                // Pk names the visit diagnosis the plan is for, and VisitId names the visit it
                // must belong to. The Guid list is passed empty.
                var plan = scope.GetService<IDSTService>().UpdateDxPlan(new ObjectContext(), new List<Guid>(), user, tile.DxTileConfigurationUid,
                    new DstDxTextDto { VisitId = visit.VisitUid, Pk = hypertension.VisitDiagnosisUid, Text = "<p>Low salt diet.</p>" });
                Assert.True(plan.IsSuccess, plan.GetFirstError());
                // The plan's HTML is stored on the comment exactly as sent.
                Assert.Equal("<p>Low salt diet.</p>", new ObjectContext().GetObject<VisitComment>(comment.VisitCommentUid).DSTCommentHTML);
            }
        }

        [Fact]
        public void DecisionSupportPlanForADiagnosisOfAnotherVisitIsRefused()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = OpenVisit(oc);
                VisitDiagnosis elsewhere = new VisitDiagnosisFactory(oc).CreateObject();
                // OpenVisit is called a second time, so this diagnosis belongs to a different
                // visit from the one named in the request.
                elsewhere.VisitUid = OpenVisit(oc).VisitUid;
                elsewhere.Code10 = "I10";
                ListDxTileConfiguration tile = oc.CreateObject<ListDxTileConfiguration>();
                oc.SaveChanges();

                var plan = scope.GetService<IDSTService>().UpdateDxPlan(new ObjectContext(), new List<Guid>(), new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "doctor" },
                    tile.DxTileConfigurationUid, new DstDxTextDto { VisitId = visit.VisitUid, Pk = elsewhere.VisitDiagnosisUid, Text = "<p>Low salt diet.</p>" });
                // The exact error text is checked, not only failure.
                Assert.Equal("invalid Dx", plan.GetFirstError());
            }
        }

        [Fact]
        public void AucProcedureMadeFromAnOrderedOneKeepsItsModifiers()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var oc = new ObjectContext();
                Visit visit = OpenVisit(oc);
                // The existing visit procedure carries a modifier in slot 1 and two units, but no
                // list procedure of its own.
                VisitProcedure ordered = new VisitProcedureFactory(oc).CreateObject();
                ordered.VisitUid = visit.VisitUid;
                ordered.ProcedureModifier1Uid = new ListProcedureModifierFactory(oc).CreateObject().ProcedureModifierUid;
                ordered.Unit = 2;
                ListProcedure imaging = new ListProcedureFactory(oc).CreateObject();
                imaging.Code = "70551";
                oc.SaveChanges();

                var work = new ObjectContext();
                // The request names the imaging procedure. The existing visit procedure, loaded
                // into the same work context, is passed separately as the source of modifiers and
                // units.
                var created = scope.GetService<IAucCdsmProceduresRepository>().CreateFromExistingVisitProcedure(work, new AucCdsmVisitProcedureCreateRequest
                {
                    Visit = work.GetObject<Visit>(visit.VisitUid), CurrentUser = new CurrentUserDto { UserUid = Guid.NewGuid(), Login = "doctor" },
                    CreateRequest = new VisitProcedureCreateRequestDto { CreateDto = new VisitProcedureCreateDto(), Procedure = new ProcedureDto { ProcedureId = imaging.ProcedureUid } }
                }, work.GetObject<VisitProcedure>(ordered.VisitProcedureUid));
                Assert.True(created.IsSuccess, created.GetFirstError());
                // Code comes from the requested procedure, while the modifier and units come from
                // the existing one.
                Assert.Equal("70551", created.Result.Code);
                Assert.Equal(ordered.ProcedureModifier1Uid, created.Result.ProcedureModifier1Uid);
                Assert.Equal(2, created.Result.Unit);
            }
        }
    }
}
