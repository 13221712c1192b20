/*
 * Defines the flags of a fetch, combined with |. Several names share one value and act as aliases:
 * ReturnAll, All, Completes and PopulateAll are all 2, and six names are 32. A flag test therefore
 * cannot tell aliases apart, and ToString shows only one of the names.
 */
using System;

namespace Neo.Core
{
    /// <summary>Flags of a fetch (LocalOnly answers from the context alone; the others fetch as usual).</summary>
    [Flags]
    public enum GetObjectsRules
    {
        /// <summary>
        /// None and Default are both zero, so a test such as (rules &amp; Default) != 0 is never
        /// true.
        /// </summary>
        None = 0,
        Default = 0,
        LocalOnly = 1,
        ReturnAll = 2,
        All = 2,
        Completes = 2,
        PopulateAll = 2,
        NoParameters = 4,
        ExcludeDeleted = 8,
        Transactional = 16,
        NoCache = 32,
        ForceServerQuery = 32,
        Forced = 32,
        Refresh = 32,
        RefetchIfStale = 32,
        ExecuteQueryRefreshExisting = 32,
        ReadCache = 64,
        LoadIfNotFound = 128,
        LoadIfNotLoadedInContext = 128,
        CreateUpdateIfOutdated = 256,
        DontTrackObject = 512,
        IncludeLevel = 1024,
        IncludeLevel1 = 1024,
        NoLoadReferences = 2048,
        NoThrow = 4096,
        ReturnDeletedObjectProxies = 8192,
        StartTracking = 16384,
        SuppressAutoSave = 32768
    }
}
