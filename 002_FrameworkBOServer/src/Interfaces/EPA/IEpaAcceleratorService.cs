/*
 * Declares loading the accelerator setup for a user. The provider and patient uids are nullable,
 * so either may be absent, and the result comes back as a CommandResult of InitEpaAcceleratorDto.
 */
using System;
using AppService.Core.Models.EPA;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.EPA;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.Util.Surescripts.Epa;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;
using Neo.Core;
using FrameworkBO.Server.EPA;

namespace FrameworkBO.Server.Interfaces.EPA
{
    public interface IEpaAcceleratorService
    {
        CommandResult<InitEpaAcceleratorDto> LoadEpaAccelerator(ICurrentUserBase currentUser, bool patientOnlyMode, Guid? providerUid, Guid? patientUid, bool showPDC, string taskID);
    }
}
