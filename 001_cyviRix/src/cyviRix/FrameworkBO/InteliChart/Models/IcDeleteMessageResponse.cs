using System;

namespace cyviRix.FrameworkBO.InteliChart.Models;

/// <summary>
/// This is the _Response for message sent to InteliChart from Iatient Portal
/// </summary>
public class IcDeleteMessageResponse
{
    /// <summary>
    /// Status code for the delete, reported separately from the Success flag.
    /// </summary>
    public DeleteMessageStatus ResultCode { get; set; }

    

    #region Reporting

    /// <summary>
    /// Db.MFComm.MessageId.  Temp.Message UId for tracking
    /// </summary>
    public Guid MessageId = Guid.Empty;

    public DateTime SentTime { get; set; } = DateTime.MinValue;

    /// <summary>
    /// If it is empty, it was not logged
    /// </summary>
    public Guid IcMessageLogUid = Guid.Empty;

    #endregion

    public bool Success { get; set; }


    public bool TryAgainLater { get; set; }


    public string ErrorMessage { get; set; }


    public string ErrorDetails { get; set; }

    /// <summary>
    /// Passing false leaves SentTime at DateTime.MinValue, so a response that was never sent can be
    /// told apart from one that was.
    /// </summary>
    public IcDeleteMessageResponse(bool setSentTime = true)
    {
        if (setSentTime)
        {
            SentTime = DateTime.Now;
        }
    }

    /// <summary>
    /// Same as passing true to the other constructor; SentTime is stamped with local time, not UTC.
    /// </summary>
    public IcDeleteMessageResponse()
    {
        SentTime = DateTime.Now;
    }
}
