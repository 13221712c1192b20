/*
 * Exercises the follow-up util's can-save checks for one callback type, with the util resolved
 * from the host's container. The same util instance holds the registered callbacks across every
 * step, so the order of calls here matters. An empty registry allows a save, a registered check
 * decides, a throwing check refuses, removing it restores the earlier answer, and disposing ends
 * all use.
 */
using System;
using System.IO;
using cyviRix.FrameworkBO.FollowUp;
using cyviRix.FrameworkBO.Interfaces.FollowUp;
using FrameworkBO.Host;
using Xunit;
using CallbackType = cyviRix.FrameworkBO.FollowUp.FollowUpUtil.FollowupSliderCallbackType;
using ActionType = cyviRix.FrameworkBO.FollowUp.FollowUpUtil.FollowupSliderActionType;

namespace FrameworkBO.Tests.Scheduling
{
    /// <summary>
    /// The follow-up slider's save checks: a save goes ahead only when every registered check allows it; a check that
    /// throws refuses it; a removed check no longer runs; a disposed util refuses to be used.
    /// </summary>
    [Collection("Start")]
    public class FollowUpSaveCallbackTests
    {
        [Fact]
        public void SaveGoesAheadOnlyWhenEveryRegisteredCheckAllowsIt()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                IFollowUpUtil util = server.Container.GetInstance<IFollowUpUtil>();
                Guid assessment = Guid.NewGuid();
                Guid seen = Guid.Empty;
                // This check allows only the Added action and records the uid it was given, so the
                // test can see that the id is passed through.
                Func<Guid, ActionType, bool> allowsAdding = (id, action) => { seen = id; return action == ActionType.Added; };
                Func<Guid, ActionType, bool> throws = (id, action) => { throw new InvalidOperationException(); };

                // With nothing registered yet, a save is allowed.
                Assert.True(util.ExecuteCanSaveCallbacks(CallbackType.AssessmentFormChanged, assessment, ActionType.Removed));
                Assert.True(util.RegisterCanSaveCallback(CallbackType.AssessmentFormChanged, allowsAdding));
                // Registering the same delegate twice returns false the second time.
                Assert.False(util.RegisterCanSaveCallback(CallbackType.AssessmentFormChanged, allowsAdding));
                Assert.True(util.ExecuteCanSaveCallbacks(CallbackType.AssessmentFormChanged, assessment, ActionType.Added));
                Assert.Equal(assessment, seen);
                // Removed is refused because the only check returns false for it.
                Assert.False(util.ExecuteCanSaveCallbacks(CallbackType.AssessmentFormChanged, assessment, ActionType.Removed));

                util.RegisterCanSaveCallback(CallbackType.AssessmentFormChanged, throws);
                // A check that throws makes the result false, and its exception does not escape.
                Assert.False(util.ExecuteCanSaveCallbacks(CallbackType.AssessmentFormChanged, assessment, ActionType.Added));
                // RemoveCallback is given the same delegate instance that was registered.
                Assert.True(util.RemoveCallback(CallbackType.AssessmentFormChanged, throws));
                // Only allowsAdding is left, and it allows Added.
                Assert.True(util.ExecuteCanSaveCallbacks(CallbackType.AssessmentFormChanged, assessment, ActionType.Added));

                ((IDisposable)util).Dispose();
                // After Dispose, ExecuteCanSaveCallbacks throws ObjectDisposedException.
                Assert.Throws<ObjectDisposedException>(() => util.ExecuteCanSaveCallbacks(CallbackType.AssessmentFormChanged, assessment, ActionType.Added));
            }
        }
    }
}
