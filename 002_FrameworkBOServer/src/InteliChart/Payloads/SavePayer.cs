/*
 * Turns out-of-date insurance plan rows into SavePayerDto payloads, each wrapped in a
 * PayloadContext and appended to the send result. CreatePayloads fetches the list and passes it to
 * the inherited MapAndAddPayloads. MapAndAddPayload builds one payer inside an object context,
 * where GetCorporationSavePayer loads the carrier corporation and picks the plan's or the
 * carrier's address, falling back to the other when ValidateSavePayer returns null.
 * CreateAndAddPayloadFailure adds a rejected context with no payload for a row that could not be
 * mapped. Both paths key the context by InsurancePlanUid under the "InsurancePlan" label.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavePayer : PayloadsBaseWithLoopErrorHandling<InsurancePlan_OutOfDate_DTO, SavePayerDto>, IInteliChartPayloads
    {
        private readonly IPhoneHelper _phoneHelper;

        public SavePayer(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, 
            IPhoneHelper phoneHelper, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _phoneHelper = phoneHelper;
        }
        /// <summary>
        /// Uses the same plan uid for MessageObjectId and the transacted identifier as a successful
        /// mapping, so the failed row stays traceable even though it has no payload and is marked
        /// locally rejected.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            InsurancePlan_OutOfDate_DTO insurancePlanDto = viewObject as InsurancePlan_OutOfDate_DTO;
            PayloadContext payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = insurancePlanDto.InsurancePlanUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "InsurancePlan", insurancePlanDto.InsurancePlanUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }


        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            InsurancePlan_OutOfDate_DTO insurancePlanDto = viewObject as InsurancePlan_OutOfDate_DTO;

            // The context stays open for every lookup GetCorporationSavePayer makes, and it is
            // disposed once the payload has been added.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                (var vendorPayerId, SavePayerDto savePayer) =  GetCorporationSavePayer(objectContext, insurancePlanDto);

                PayloadContext payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = vendorPayerId,
                    DiagnosticMessage = CreateDiagnosticMessage(savePayer),
                    Payload = savePayer
                };

                // Both address sources have already been tried by this point, so a null result
                // means neither passed. The context is still added with its payload, but it is
                // marked rejected with the missing-address reason.
                if (savePayer.ValidateSavePayer() == null)
                {
                    payloadContext.SetLocalRejected("SavePayer: Rejected due to missing Address Information");
                }

                payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "InsurancePlan", vendorPayerId);
                srd.PayloadContexts.Add(payloadContext);
            }
        }

        /// <summary>
        /// A null or empty list returns the details from GetOutOfDateList unchanged. Null is passed
        /// for the delete processor because only saves are built here.
        /// </summary>
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (var insurancePlans, InteliChartSendResultDetails icResultDetails) = GetOutOfDateList(icProcessorDto);

            if (insurancePlans == null || insurancePlans.Count == 0)
            {
                return icResultDetails;
            }

            MapAndAddPayloads(icProcessorDto, null, icResultDetails, insurancePlans);

            return icResultDetails;
        }

        /// <summary>
        /// Shows the name and the address fields that were finally chosen, so the message text
        /// reveals which address was used.
        /// </summary>
        private static string CreateDiagnosticMessage(SavePayerDto savePayer)
        {
            return $"Payer({savePayer.Name}) City({savePayer.City}) State({savePayer.StateProvince}) Zip({savePayer.PostalCode}) Address({savePayer.AddressLine1})";
        }

        /// <summary>
        /// The phone is resolved from the plan row, while the fax always comes from the carrier
        /// corporation, whichever address wins.
        /// </summary>
        private (System.Guid vendorPayerId, SavePayerDto savePayer) GetCorporationSavePayer(ObjectContext objectContext, InsurancePlan_OutOfDate_DTO insurancePlanDto)
        {
            Corporation corporation = new CorporationFactory(objectContext).FindFirst("CorporationUid = {0}", insurancePlanDto.InsuranceCarrierUid);

            SavePayerDto savePayer = new SavePayerDto
            {
                VendorPayerId = insurancePlanDto.InsurancePlanUid.ToString(),
                Name = insurancePlanDto.Name,
                Phone = _phoneHelper.GetPhone(objectContext, insurancePlanDto),
                Fax = _phoneHelper.GetPhoneByType(corporation, SystemGuid.PhoneType_Fax),
                VendorModifyDate = DateHelper.StandardFormat(insurancePlanDto.LastModifiedDate)
            };

            // UseCarrierAddress false tries the plan's address first and overwrites it with the
            // corporation's if validation returns null. True does the reverse. For example, a plan
            // with the flag false and a blank plan address ends up with the carrier's address.
            if (!insurancePlanDto.UseCarrierAddress)
            {
                SetToInsurancePlanAddress(objectContext, insurancePlanDto, savePayer);

                if (savePayer.ValidateSavePayer() == null)
                {
                    SetToCorporationAddress(corporation, savePayer);
                }
            }
            else
            {
                SetToCorporationAddress(corporation, savePayer);

                if (savePayer.ValidateSavePayer() == null)
                {
                    SetToInsurancePlanAddress(objectContext, insurancePlanDto, savePayer);
                }
            }

            return (vendorPayerId: insurancePlanDto.InsurancePlanUid, savePayer);
        }
        
        /// <summary>
        /// All five fields are written, blanks included, so a fallback fully replaces what the
        /// first source set instead of merging with it.
        /// </summary>
        private static void SetToCorporationAddress(Corporation corporation, SavePayerDto savePayer)
        {
            savePayer.AddressLine1 = corporation.Address.Address1;
            savePayer.AddressLine2 = corporation.Address.Address2;
            savePayer.City = corporation.Address.City;
            savePayer.StateProvince = corporation.Address.State;
            savePayer.PostalCode = corporation.Address.Zip;
        }

        /// <summary>
        /// Loads the full InsurancePlan entity by the row's uid to read its address. Like
        /// SetToCorporationAddress, it overwrites all five fields.
        /// </summary>
        private static void SetToInsurancePlanAddress(ObjectContext objectContext, InsurancePlan_OutOfDate_DTO insurancePlanDto, SavePayerDto savePayer)
        {
            InsurancePlan insurancePlan = new InsurancePlanFactory(objectContext).FindFirst("InsurancePlanUid = {0}", insurancePlanDto.InsurancePlanUid);
            savePayer.AddressLine1 = insurancePlan.Address.Address1;
            savePayer.AddressLine2 = insurancePlan.Address.Address2;
            savePayer.City = insurancePlan.Address.City;
            savePayer.StateProvince = insurancePlan.Address.State;
            savePayer.PostalCode = insurancePlan.Address.Zip;
        }
    }
}
