using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Models;

namespace cyviRix.FrameworkBO.Repositories.Interfaces
{
    /// <summary>
    /// Reads corporation contact details.
    /// </summary>
    public interface ICorporationContactRepository
    {
        /// <summary>
        /// Gets the corporation contact based on the corporation uid.
        /// </summary>
        /// <param name="corporationUid">Expects CorporationUid (uid of Prm.Corporation).</param>
        CorporationContactInformationDto GetCorporationContact(Guid corporationUid);

        /// <summary>
        /// Takes the corporation UIDs together in one string, unlike the single-UID lookup.
        /// </summary>
        List<CorporationContactInformationDto> GetCorporationContacts(string corporationUids);
    }
}
