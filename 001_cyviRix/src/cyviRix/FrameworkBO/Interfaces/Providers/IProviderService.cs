/*
 * Provider lookups keyed by user ID: the signature currently used for signing, and a CCMCPO
 * licensing flag wrapped in a CommandResult.
 */
using System;
using AppService.Core.Models.Providers;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.Providers
{
    public interface IProviderService
    {
        CommandResult<ProviderSignatureDto> GetCurrentProviderSigningSignature(ObjectContext objectContext, Guid userId);
        
        CommandResult<bool> GetProviderCCMCPOLicensing(ObjectContext objectContext, Guid userId);
    }
}
