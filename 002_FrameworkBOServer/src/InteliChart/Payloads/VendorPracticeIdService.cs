/*
 * Resolves the practice id sent with payloads and caches it on the service instance.
 * VendorPracticeId formats the Guid returned by VendorPracticeGuid. On its first call,
 * VendorPracticeGuid opens a default object context, reads all PracticeSettings rows and takes the
 * first row's PracticeSettingsUid.
 */
using System;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using JetBrains.Annotations;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Payloads;

[UsedImplicitly]
public class VendorPracticeIdService : IVendorPracticeIdService
{
    private string? _vendorPracticeId;
    private Guid? _vendorPracticeGuid;
    private readonly IAppServerDbContext _dbContextProvider;

    public VendorPracticeIdService(IAppServerDbContext dbContextProvider)
    {
        _dbContextProvider = dbContextProvider;
    }

    public string VendorPracticeId(){
        // The string is computed once from the Guid and reused on later calls.
        return _vendorPracticeId ??= VendorPracticeGuid().ToString();
    }
    
    public Guid VendorPracticeGuid()
    {
        if(_vendorPracticeGuid is not null)
        {
            return _vendorPracticeGuid.Value;
        }

        using var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
        var practiceSettingFactory = new PracticeSettingsFactory(objectContext);
        var practicesSetting = practiceSettingFactory.FindAllObjects();
        // With no settings row, a DeveloperException is thrown and nothing is cached, so the next
        // call queries again.
        if (practicesSetting == null || practicesSetting.Count == 0)
        {
            throw new DeveloperException("There must be a PracticeSetting!");
        }
        // When several rows exist, the first one returned by FindAllObjects is used.
        var practiceSetting = practicesSetting[0];

        _vendorPracticeGuid = practiceSetting.PracticeSettingsUid;
        return _vendorPracticeGuid.Value;
    }
}
