using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    /// <summary>
    /// Used as a parameter in the PrescriberGrant.
    /// </summary>
    [Flags]
    public enum PrescriberRegistrationIntents
    {
        /// <summary>
        /// prescriber does not have settings value for prescriber registration
        /// </summary>
        None = 0,

        /// <summary>
        /// Each intent is a separate bit, so several can be combined; 1 | 2 = 3 asks for an IDP
        /// invite and a Surescripts registration together.
        /// </summary>
        NewIdpInvite = 1,
        NewSurescriptsRegistration = 2,
        NewEPCSInvite = 4,
        UpdateSurescriptsRegistration = 8,
        UpdateEPCSGrant = 16,
    }
}
