/*
 * Reads processor configuration rows for the payload pipeline from the database and maps them to
 * DTOs through the injected mappers. Each method opens its own object context from the injected
 * provider, labelled with a trace string, builds a fetch specification, runs it and maps the
 * results before the context is disposed. The two list methods filter on the Inactive flag and
 * sort by ProcessingOrder, while the single lookup matches on the sendable payload value. No state
 * is kept between calls beyond the injected dependencies.
 */
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace  FrameworkBO.Server.InteliChart.Payloads
{
  public class PayloadConfig : IPayloadConfig
  {
    private readonly IAppServerDbContext _dbContextProvider;
    private readonly IAutoTypeMapper<ListIcProcessor, IcProcessorDto> _icProcessorMapper;
    private readonly IAutoTypeMapper<ListIcDeleteProcessor, IcDeleteProcessorDto> _icDeleteProcessorMapper;

    public PayloadConfig(
        IAppServerDbContext dbContext,
        IAutoTypeMapper<ListIcProcessor, IcProcessorDto> icProcessorMapper,
        IAutoTypeMapper<ListIcDeleteProcessor, IcDeleteProcessorDto> icDeleteProcessorMapper)
    {
      _dbContextProvider = dbContext;
      _icProcessorMapper = icProcessorMapper;
      _icDeleteProcessorMapper = icDeleteProcessorMapper;
    }

    /// <summary>
    /// A condition is appended only for each flag that applies. With the defaults, only rows with
    /// Inactive = false are requested. onlyPriority = true adds IsPriority = true, and
    /// includeInactive = true drops the Inactive condition, so (false, true) appends no condition
    /// at all.
    /// </summary>
    public IList<IcProcessorDto> GetProcessorList(bool onlyPriority = false, bool includeInactive = false)
    {
      using (ObjectContext dbContext = _dbContextProvider.GetDefaultObjectContext("PayloadConfig.GetProcessorList"))
      {
        FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListIcProcessor), true));
        var dynamicQualifier = new DynamicQualifier();
        if (!includeInactive)
        {
          dynamicQualifier.AppendCondition(nameof(ListIcProcessor.Inactive), DynamicQualifier.ComparisonType.Equals, false);
        }
        if (onlyPriority)
        {
          dynamicQualifier.AppendCondition(nameof(ListIcProcessor.IsPriority), DynamicQualifier.ComparisonType.Equals, true);
        }
        fetchSpec.Qualifier = dynamicQualifier.Qualifer;
        // Results are requested in ascending ProcessingOrder, so the returned list keeps that
        // sequence.
        fetchSpec.SortOrderings = new PropertyComparer[]
        {
          new PropertyComparer(nameof(ListIcProcessor.ProcessingOrder), SortDirection.Ascending)
        };

        IList<ListIcProcessor> listIcProcessors = dbContext.GetObjects<ListIcProcessor>(fetchSpec);
        // The mapping is materialised with ToList inside the using block, so every entity is
        // mapped before the context is disposed.
        return listIcProcessors.Select(x => _icProcessorMapper.Map(x)).ToList();
      }
    }

    public IList<IcDeleteProcessorDto> GetDeleteProcessorList()
    {
      using (ObjectContext dbContext = _dbContextProvider.GetDefaultObjectContext("PayloadConfig.GetDeleteProcessorList"))
      {
        FetchSpecification fetchSpec = new FetchSpecification(ObjectContext.EntityMapFactory.GetMap(typeof(ListIcDeleteProcessor), true));
        var dynamicQualifier = new DynamicQualifier();
        // This list always excludes inactive rows and has no priority option.
        dynamicQualifier.AppendCondition(nameof(ListIcDeleteProcessor.Inactive), DynamicQualifier.ComparisonType.Equals, false);
        fetchSpec.Qualifier = dynamicQualifier.Qualifer;
        // nameof only supplies the string "ProcessingOrder", so the sort is on the property of
        // that name on the delete processor rows.
        fetchSpec.SortOrderings = new PropertyComparer[]
        {
          new PropertyComparer(nameof(ListIcProcessor.ProcessingOrder), SortDirection.Ascending)
        };

        IList<ListIcDeleteProcessor> listIcDeleteProcessors = dbContext.GetObjects<ListIcDeleteProcessor>(fetchSpec);
        return listIcDeleteProcessors.Select(x => _icDeleteProcessorMapper.Map(x)).ToList();
      }
    }

    /// <summary>
    /// This looks up one processor by its SendablePayload value and, unlike the list methods, adds
    /// no Inactive condition. It returns null when no row comes back, otherwise the mapped DTO.
    /// </summary>
    public IcProcessorDto GetProcessorConfig(string sendablePayload)
    {
      using (ObjectContext dbContext = _dbContextProvider.GetDefaultObjectContext("PayloadConfig.GetProcessor"))
      {
        IFetchSpecification fetchSpec = new FetchSpecification(typeof(ListIcProcessor))
        {
          Qualifier = Neo.Core.Qualifier.Format($"{nameof(ListIcProcessor.SendablePayload)}={{0}}", sendablePayload)
        };
        var icProcessor = dbContext.GetObject(fetchSpec, GetObjectsRules.ReturnDeletedObjectProxies) as ListIcProcessor;
        return (icProcessor == null) ? null : _icProcessorMapper.Map(icProcessor);
      }
    }
  }
}
