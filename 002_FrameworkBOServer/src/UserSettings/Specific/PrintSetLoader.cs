/*
 * Resolves the user's selected print set. The repository supplies the id, a new object context
 * finds the matching record, and the mapper turns that record into a PrintSetDto, which the base
 * class caches per user. GetPrintSet is public and can be called directly, which skips that cache.
 */
using AppService.Caching.InMemory;
using AppService.Core.Models.Settings;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.Interfaces.UserSettings;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Server.UserSettings.Specific;

public class PrintSetLoader : SpecificSettingLoader<PrintSetDto>
{
    private readonly IAppServerDbContext _appServerDbContext;
    private readonly IAutoTypeMapper<ListPrintSet, PrintSetDto> _printSetMapper;

    public PrintSetLoader(IDralanoCache dralanoCache, IAppServerDbContext appServerDbContext, IAutoTypeMapper<ListPrintSet, PrintSetDto> printSetMapper) : base(dralanoCache)
    {
        _appServerDbContext = appServerDbContext;
        _printSetMapper = printSetMapper;
    }

    public override Guid Id => SystemGuid.UserSettingPrintSetUid;

    protected override PrintSetDto Load(IPrmCurrentUserSettingsRepository userSettingsRepository, Guid userId)
    {
        // When AsNullable yields no value, the user has no print set and null is returned. The
        // base class still caches that null result.
        var printSetId = userSettingsRepository.PrintSetUid.AsNullable();
        if (!printSetId.HasValue)
        {
            return null;
        }

        return GetPrintSet(printSetId.Value);
    }

    public PrintSetDto GetPrintSet(Guid id)
    {
        // The context is disposed once the lookup and the mapping have finished.
        using (var pObjectContext = _appServerDbContext.GetDefaultObjectContext(nameof(PrintSetLoader)))
        {
            var factory = new ListPrintSetFactory(pObjectContext);
            var entity = factory.FindFirst("PrintSetUid={0}", id);
            return _printSetMapper.Map(entity);
        }
    }
}
