/*
 * Collects the eligibility requests generated and the account ids processed during request
 * creation, and lets partial responses be merged into one.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Eligibility
{
  public class EligibilityRequestCreatorResponse
  {
    private readonly List<EligibilityRequest> _generatedEligibilityRequests = new List<EligibilityRequest>();
    private readonly List<Guid> _processedAccountUids = new List<Guid>();

    internal EligibilityRequestCreatorResponse()
    {

    }

    internal void AddGenerated(EligibilityRequest eligibilityRequest)
    {
      _generatedEligibilityRequests.Add(eligibilityRequest);
    }

    /// <summary>
    /// Appends the other response's items after this one's, keeping their order and any duplicates.
    /// </summary>
    internal void MergeResults(EligibilityRequestCreatorResponse response)
    {
      _generatedEligibilityRequests.AddRange(response._generatedEligibilityRequests);
      _processedAccountUids.AddRange(response._processedAccountUids);
    }

    /// <summary>
    /// Returns the backing list itself rather than a copy, so later additions show through.
    /// </summary>
    public IReadOnlyList<EligibilityRequest> Generated => _generatedEligibilityRequests;

    internal void AddProcessedAccountUid(Guid accountUid)
    {
      _processedAccountUids.Add(accountUid);
    }
    public IReadOnlyList<Guid> ProcessedAccountUids => _processedAccountUids;
  }
}
