/*
 * Message DTO that serializes to XML under the root element name Message. Every nested part (type,
 * subtype, urgency, sender, header, body, detail and a single recipient) starts as a new instance,
 * and the recipient list starts empty, so a fresh object can be filled in or serialized without
 * null checks on those members.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using cyviRix.FrameworkBO.Messages;

namespace cyviRix.FrameworkBO.InteliChart.Models;

/// <summary>
/// This is the DTO for client to provide the message to be sent.
/// </summary>
[Serializable]
[XmlRoot("Message")]
public class IcPatientPortalMessageDto
{
    public IcPatientPortalMessageType MessageType { get; set; } = new IcPatientPortalMessageType();

    public IcPatientPortalMessageSubType MessageSubType { get; set; } = new IcPatientPortalMessageSubType();

    public IcPatientPortalMessageUrgency MessageUrgency { get; set; } = new IcPatientPortalMessageUrgency();

    public IcPatientPortalMessageFrom From { get; set; } = new IcPatientPortalMessageFrom();

    /// <summary>
    /// ToList and To are separate members, so a caller can fill the list of recipients, the single
    /// recipient, or both.
    /// </summary>
    public List<IcPatientPortalMessageTo> ToList { get; set; } = new List<IcPatientPortalMessageTo>();


    public IcPatientPortalMessageHeader MessageHeader { get; set; } = new IcPatientPortalMessageHeader();

    public IcPatientPortalMessageBody MessageBody { get; set; } = new IcPatientPortalMessageBody();

    public IcPatientPortalMessageDetail MessageDetail { get; set; } = new IcPatientPortalMessageDetail();

    public IcPatientPortalMessageTo To { get; set; } = new IcPatientPortalMessageTo();

    /// <summary>
    /// This is the unique id for this message.
    /// </summary>
    public Guid ParentMessageUid { get; set; } = Guid.Empty;


    /// <summary>
    /// SentDate and SentTime are plain strings; no type conversion or format check happens in this
    /// class.
    /// </summary>
    public string SentDate { get; set; }


    public string SentTime { get; set; }


}
