/*
 * Builds delete payloads for clinical records that a database view reports as out of date, and
 * records which local rows each payload covers. CreatePayloads reads the view rows and returns an
 * empty successful result when there are none. Otherwise it hands the rows, along with one shared
 * processor DTO that names the delete endpoint, to the inherited MapAndAddPayloads loop. The two
 * overrides here build one PayloadContext per row: either a delete payload, or a locally rejected
 * entry with no payload. Every context is appended to the same result's PayloadContexts list.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    using FrameworkBO.Server.InteliChart.Interfaces;
    using FrameworkBO.Server.InteliChart.Models;
    using cyviRix.FrameworkBO.Interfaces;
    using cyviRix.FrameworkBO.ServerLogging.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class DeleteClinicalData : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        public DeleteClinicalData(
            IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
          : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // The caller must pass an Inactive_OutOfDate_DTO, because any other type leaves
            // inactive null and its EntityId cannot be read.
            var inactive = viewObject as Inactive_OutOfDate_DTO;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = inactive.EntityId,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            // The failed record is tracked by its table and EntityId, so it
            // is marked alongside the others.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, icDeleteProcessorDto.TableName, inactive.EntityId);

            // The context is rejected locally with the same text as its diagnostic message, and
            // its Payload stays null.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// Map the View object to the Payload object and add it to the Payload Contexts that will be resulted to the registry
        /// </summary>
        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var inactive = viewObject as Inactive_OutOfDate_DTO;

            // An empty modify user is sent as null rather than as the all-zero Guid string, while
            // the entity id is always sent as text.
            var payload = new DeleteClinicalDataDto
            {
                VendorEntityId = inactive.EntityId.ToString(),
                VendorModifyUserId = inactive.VendorModifyUserId == Guid.Empty ? null : inactive.VendorModifyUserId.ToString(),
                EntityType = icDeleteProcessorDto.DeletableRegistryEntityType
            };

            // The parent id is set only when the row has one, so a parentless record leaves
            // VendorParentEntityId unassigned.
            if (inactive.VendorParentEntityId != Guid.Empty)
            {
                payload.VendorParentEntityId = inactive.VendorParentEntityId.ToString();
            }

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = inactive.EntityId,
                DiagnosticMessage = CreateDiagnosticMessage(inactive, icDeleteProcessorDto),
                Payload = payload,
                DeleteIcTransacted = true
            };

            // Goals always identify their own row under the message name. The first additional
            // table and id go into a separate context keyed by the goal's EntityId text, which is
            // marked rejected and passed to UpdateReviewDate with the current UTC time. That
            // context is not added to srd.PayloadContexts.
            if (icProcessorDto.MessageName == "SaveGoal")
            {
                payloadContext.AddTransactedIdentifier(payloadContext.MessageName, icDeleteProcessorDto.TableName, inactive.EntityId);

                if (!string.IsNullOrWhiteSpace(inactive.AdditionalDralanoTable1))
                {
                    if (inactive.AdditionalEntityId1.HasValue)
                    {
                        if (inactive.AdditionalEntityId1.Value != Guid.Empty)
                        {
                            var alteratePayloadContext = new PayloadContext(icProcessorDto);
                            alteratePayloadContext.SetLocalRejected("For CarePlan Goal Reference");
                            alteratePayloadContext.AddTransactedIdentifier(inactive.EntityId.ToString(), inactive.AdditionalDralanoTable1, inactive.AdditionalEntityId1.Value);

                            UpdateReviewDate(alteratePayloadContext, DateTime.UtcNow);
                        }
                    }
                }
            }
            else
            {
                // For other messages, a usable first additional table replaces the delete table as
                // the transacted identifier, and the delete table is used only when no additional
                // table applies.
                var retval = this.AddAlternateTransactedIdentifiers(payloadContext, inactive);

                if (!retval)
                {
                    payloadContext.AddTransactedIdentifier(payloadContext.MessageName, icDeleteProcessorDto.TableName, inactive.EntityId);
                }
            }

            srd.PayloadContexts.Add(payloadContext);
        }

        /// <summary>
        /// Call the repository and get the data to create payloads from
        /// Actual viewObjects are set during map as Payload Contexts have to be created record by record
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcDeleteProcessorDto icDeleteProcessorDto)
        {
            var srd = new InteliChartSendResultDetails()
            {
                SendablePayload = icDeleteProcessorDto.OriginalMessageName,
                SendResult = SendResponseResultType.Success
            };

            // The delete view named by the processor DTO supplies the rows, and each row becomes
            // one payload context.
            List<Inactive_OutOfDate_DTO> viewObjects = base.GetOutOfDateListForView<Inactive_OutOfDate_DTO>(icDeleteProcessorDto.DeleteView);
            if (viewObjects == null || viewObjects.Count == 0)
            {
                return srd;
            }

            // This counts the rows read from the view, and it is set before any mapping happens.
            srd.OutOfDateCount = viewObjects.Count;

            // Every context built in this run shares this DTO, so all rows post to the same
            // endpoint and category under the original message name.
            var icProcessorDto = new IcProcessorDto()
            {
                WebApiDirectory = "api/BootstrapClinicalData/DeleteClinicalData",
                MessageCategory = "BootstrapReferenceData",
                MessageName = icDeleteProcessorDto.OriginalMessageName
            };

            this.MapAndAddPayloads<Inactive_OutOfDate_DTO>(icProcessorDto, icDeleteProcessorDto, srd, viewObjects);

            return srd;
        }

        private static string CreateDiagnosticMessage(Inactive_OutOfDate_DTO inactive, IcDeleteProcessorDto deleteProcessorDto)
        {
            // For example, Table "Goals" and an id produce "DeleteClinicalData (DeleteType:…
            // OriginalMessageName:SaveGoal Table:Goals Id:<guid>)".
            return "DeleteClinicalData (DeleteType:" + deleteProcessorDto.DeletableRegistryEntityType.ToString() + " OriginalMessageName:" + deleteProcessorDto.OriginalMessageName + " Table:" + deleteProcessorDto.TableName + " Id:" + inactive.EntityId.ToString() + ")";
        }

        /// <summary>
        /// Returns true only when the first additional table is non-blank and its id is present and
        /// non-empty. The second table is checked only in that case. For example, table1 "A" with
        /// an id and a blank table2 adds one identifier and returns true. A blank table1 returns
        /// false and ignores table2 entirely.
        /// </summary>
        private bool AddAlternateTransactedIdentifiers(PayloadContext payloadContext, Inactive_OutOfDate_DTO inactive)
        {
            if (!string.IsNullOrWhiteSpace(inactive.AdditionalDralanoTable1))
            {
                if (inactive.AdditionalEntityId1.HasValue)
                {
                    if (inactive.AdditionalEntityId1.Value != Guid.Empty)
                    {
                        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, inactive.AdditionalDralanoTable1, inactive.AdditionalEntityId1.Value);

                        if (!string.IsNullOrWhiteSpace(inactive.AdditionalDralanoTable2))
                        {
                            if (inactive.AdditionalEntityId2.HasValue)
                            {
                                if (inactive.AdditionalEntityId2.Value != Guid.Empty)
                                {
                                    payloadContext.AddTransactedIdentifier(payloadContext.MessageName, inactive.AdditionalDralanoTable2, inactive.AdditionalEntityId2.Value);
                                }
                            }
                        }

                        return true;
                    }
                }
            }

            return false;
        }
    }
}
