/*
 * Saves two versions of one form's layout, the first published and the second not. It then reads
 * the current version with and without the published flag and discards the draft. Each call uses
 * its own ObjectContext, so every read sees only what earlier calls saved.
 */
using System;
using System.IO;
using AppService.Core.Models.Configuration;
using cyviRix.FrameworkBO.Interfaces.Configuration;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace FrameworkBO.Tests.ClientScreens
{
    /// <summary>
    /// UI layout history (IUIConfigurationHistoryService from the start's container): a layout saved after a published
    /// version is a draft beside it; the draft is the current version until it is discarded, the published one stays.
    /// </summary>
    [Collection("Start")]
    public class UILayoutHistoryTests
    {
        [Fact]
        public void ADraftAfterThePublishedLayoutIsCurrentUntilItIsDiscarded()
        {
            using (var server = ServerHost.Start(TextWriter.Null))
            {
                var service = server.Container.GetInstance<IUIConfigurationHistoryService>();
                Guid form = Guid.NewGuid();

                Assert.True(service.SaveUIConfigHistory(new ObjectContext(), Layout(form, "v1", true)).IsSuccess);
                // The unpublished v2, saved after v1, becomes a draft next to it rather than a
                // replacement.
                Assert.True(service.SaveUIConfigHistory(new ObjectContext(), Layout(form, "v2", false)).IsSuccess);
                // Asking without the published flag returns the draft, while asking with it
                // returns the published v1.
                UIConfigurationHistoryDto draft = service.GetCurrentUIConfigHistory(new ObjectContext(), form, false).Result;
                UIConfigurationHistoryDto published = service.GetCurrentUIConfigHistory(new ObjectContext(), form, true).Result;
                // Discarding returns the version that is current afterwards, here the published
                // v1.
                UIConfigurationHistoryDto afterDiscard = service.DiscardUnpublishedUIConfigHistory(new ObjectContext(), form).Result;

                Assert.Equal("v2", (string)draft.Data["field"]);
                Assert.False(draft.IsPublished);
                Assert.Equal("v1", (string)published.Data["field"]);
                Assert.Equal("v1", (string)afterDiscard.Data["field"]);
                Assert.Equal("v1", (string)service.GetCurrentUIConfigHistory(new ObjectContext(), form, false).Result.Data["field"]);
                // With no draft left, a second discard reports failure.
                Assert.False(service.DiscardUnpublishedUIConfigHistory(new ObjectContext(), form).IsSuccess);
            }
        }

        /// <summary>
        /// Builds one layout version of the form-builder data type whose JSON data has a single
        /// field holding the version label.
        /// </summary>
        static UIConfigurationHistoryDto Layout(Guid form, string version, bool published)
        {
            return new UIConfigurationHistoryDto
            {
                UIConfigurationId = form,
                DataTypeId = SystemGuid.UIConfigurationDataTypeFormBuilder,
                Name = "Intake form",
                Data = new JObject { ["field"] = version },
                IsPublished = published
            };
        }
    }
}
