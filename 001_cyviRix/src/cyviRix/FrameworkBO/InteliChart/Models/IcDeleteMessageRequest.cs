using System;

namespace cyviRix.FrameworkBO.InteliChart.Models;

/// <summary>
/// This is the request that will be sent to InteliChart from AlnoLixSofware for Deleted
/// </summary>
public class IcDeleteMessageRequest
{
    /// <summary>
    ///  Temp.Message UId for tracking
    /// </summary>
    public Guid MessageId { get; set; }

    /// <summary>
    /// Nullable,If this is not null then it will be from requestMessage api or other for which there will not be a message saved in mfComm table yet.
    /// </summary>
    public string ExternalMessageId { get; set; }
}
