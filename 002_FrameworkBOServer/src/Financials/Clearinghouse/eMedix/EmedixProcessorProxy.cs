/*
 * Runs an eMedix processing job by resolving an IEmedixProcessor per call and forwarding the
 * arguments to it. Each Process call creates a fresh composition root and object context, passes
 * both with the stored database context to a factory delegate, and disposes them afterward. The
 * default factory is GetService.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Services.Financials.Interfaces;
using Neo.Core;
using System;

namespace FrameworkBO.Server.Financials.Clearinghouse.eMedix
{
	public class EmedixProcessorProxy : IEmedixProcessorProxy
	{
		private IDBContext _dbContext;
		/// <summary>
		/// Factory that receives the stored context plus the per-call root and object context; the
		/// default GetService ignores the object context.
		/// </summary>
		private Func<IDBContext, AppServerCompositionRoot, Neo.Core.ObjectContext, IEmedixProcessor> _getService;
		public static IEmedixProcessorProxy GetInstance(IDBContext dbContext)
		{
			return new EmedixProcessorProxy(dbContext, GetService);
		}
		public static IEmedixProcessorProxy GetInstance(IDBContext dbContext, Func<IDBContext, AppServerCompositionRoot, Neo.Core.ObjectContext, IEmedixProcessor> getService)
		{
			return new EmedixProcessorProxy(dbContext, getService);
		}

		private EmedixProcessorProxy(IDBContext dbContext, Func<IDBContext, AppServerCompositionRoot, Neo.Core.ObjectContext, IEmedixProcessor> getService)
		{
			_dbContext = dbContext;
			_getService = getService;
		}
		public static IEmedixProcessor GetService(IDBContext dbContext, AppServerCompositionRoot compositionRoot, Neo.Core.ObjectContext objectContext)
		{
			// Initialize runs before resolution, so the processor is resolved only after the root
			// holds this database context.
			compositionRoot.Initialize(dbContext);
			return compositionRoot.GetService<IEmedixProcessor>();
		}

		public void Process(string XmitterConnectionString, Guid ClaimClearinghouseUid, IPracticeInsightReportParser reportprocessor)
		{
			// Both scopes are disposed when Process returns or throws.
			using (var compositionRoot = new AppServerCompositionRoot())
				using (var objectContext = _dbContext.GetObjectContext("EmedixProcessorProxy", true, null))
			{
				var serviceObject = _getService.Invoke(_dbContext, compositionRoot, objectContext);
				serviceObject.Process(XmitterConnectionString, ClaimClearinghouseUid, reportprocessor);
			}
		}
	}
}
