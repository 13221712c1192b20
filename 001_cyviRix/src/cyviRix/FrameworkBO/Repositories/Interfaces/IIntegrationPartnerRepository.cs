/*
 * Declares reading an integration partner by UID and marking one inactive.
 */
using System;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    public interface IIntegrationPartnerRepository
    {
        IntegrationPartnerDto Read(Guid integrationPartnerUid);

        void SetInactive(Guid integrationPartnerUid);
    }
}
