/*
 * Holds the result of sending a message to a patient: tracking fields for reporting, a success
 * flag, the reply id, and error and retry information.
 */
using System;

namespace cyviRix.FrameworkBO.InteliChart.Models;

public class IcSendMessageToPatientResponse
{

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


    public string ReplyMessageId { get; set; }


    public bool TryAgainLater { get; set; }


    public string ErrorMessage { get; set; }


    public string ErrorDetails { get; set; }

    /// <summary>
    /// Passing false leaves SentTime at DateTime.MinValue; a call with no arguments binds to the
    /// parameterless constructor below, which always stamps the current local time.
    /// </summary>
    public IcSendMessageToPatientResponse(bool setSentTime = true)
    {
        if (setSentTime)
        {
            SentTime = DateTime.Now;
        }
    }

    public IcSendMessageToPatientResponse()
    {
        SentTime = DateTime.Now;
    }
}
