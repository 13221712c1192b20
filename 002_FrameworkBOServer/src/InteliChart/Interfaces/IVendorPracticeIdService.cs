/*
 * Exposes a vendor practice id in two forms, a string and a Guid.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IVendorPracticeIdService
    {
        string VendorPracticeId();
        Guid VendorPracticeGuid();
    }
}
