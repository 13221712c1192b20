/*
 * Newtonsoft target types for a paged message listing from Kno2: the top-level DTO holds a page of
 * messages and a total count, each message holds attachments, signers, a patient, a conversation
 * and logs, and attachments carry metadata and transform data. Only the JsonProperty names tie
 * these properties to the reply, so renaming a C# property is harmless but changing a JSON name
 * breaks the mapping. Non-nullable DateTime and int fields take their default when a key is
 * absent, while a JSON null for one of them makes deserialization throw.
 */
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Server.AiDocumentLinking.Models.Kno2
{
    [Serializable]
    public class AidlKno2GetMessagesResponseDto
    {
        /// <summary>
        /// Not initialised, so it stays null when the reply has no items key; callers that iterate
        /// it need a null check.
        /// </summary>
        [JsonProperty("items")]
        public List<Kno2Message> Messages { get; set; }
        /// <summary>
        /// Read from totalCount as sent; it is not derived from Messages, so the two can differ.
        /// </summary>
        [JsonProperty("totalCount")]
        public int TotalCount { get; set; }
    }

    /// <summary>
    /// One extra notification attached to a signer, with its type as a raw integer.
    /// </summary>
    public class AdditionalNotification
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("notificationType")]
        public int NotificationType { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// One file within a message; Id and MessageId are kept as strings, so no Guid format is
    /// checked on them.
    /// </summary>
    public class Kno2Attachment
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("documentType")]
        public string DocumentType { get; set; }

        [JsonProperty("mimeType")]
        public string MimeType { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// A size above int.MaxValue in the reply cannot be converted and makes deserialization
        /// fail.
        /// </summary>
        [JsonProperty("sizeInBytes")]
        public int SizeInBytes { get; set; }

        [JsonProperty("attachmentMeta")]
        public AttachmentMeta AttachmentMeta { get; set; }

        /// <summary>
        /// IntegrationMeta has no properties, so any members of this JSON object are dropped and
        /// only an empty instance or null remains.
        /// </summary>
        [JsonProperty("integrationMeta")]
        public IntegrationMeta IntegrationMeta { get; set; }

        [JsonProperty("isClone")]
        public bool IsClone { get; set; }

        [JsonProperty("isPreviewAvailable")]
        public bool IsPreviewAvailable { get; set; }

        [JsonProperty("isRestorable")]
        public bool IsRestorable { get; set; }

        /// <summary>
        /// A separate string next to the bool IsPreviewAvailable; each is read independently from
        /// its own key.
        /// </summary>
        [JsonProperty("previewAvailable")]
        public string PreviewAvailable { get; set; }

        [JsonProperty("recipients")]
        public List<string> Recipients { get; set; }

        [JsonProperty("transforms")]
        public Transforms Transforms { get; set; }

        [JsonProperty("transformStatus")]
        public string TransformStatus { get; set; }
    }

    /// <summary>
    /// Descriptive metadata for one attachment, including related order ids and a patient.
    /// </summary>
    public class AttachmentMeta
    {
        [JsonProperty("documentType")]
        public string DocumentType { get; set; }

        /// <summary>
        /// Non-nullable: a missing key yields DateTime.MinValue and a JSON null throws.
        /// </summary>
        [JsonProperty("documentDate")]
        public DateTime DocumentDate { get; set; }

        [JsonProperty("documentDescription")]
        public string DocumentDescription { get; set; }

        [JsonProperty("confidentiality")]
        public string Confidentiality { get; set; }

        [JsonProperty("convert")]
        public bool Convert { get; set; }

        [JsonProperty("usePriorityQueue")]
        public bool UsePriorityQueue { get; set; }

        [JsonProperty("integrationMeta")]
        public IntegrationMeta IntegrationMeta { get; set; }

        [JsonProperty("orderIds")]
        public List<string> OrderIds { get; set; }

        /// <summary>
        /// Patient here resolves to the Patient class of the enclosing Models namespace, not to
        /// Kno2Patient, so JSON fields are matched against that class's properties and any others
        /// are dropped.
        /// </summary>
        [JsonProperty("patient")]
        public Patient Patient { get; set; }
    }

    /// <summary>
    /// Code, name and scheme of a message's classification, all kept as strings.
    /// </summary>
    public class Classification
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("scheme")]
        public string Scheme { get; set; }
    }

    /// <summary>
    /// Conversation link for a message, with its status as a raw integer.
    /// </summary>
    public class Conversation
    {
        [JsonProperty("conversationId")]
        public string ConversationId { get; set; }

        [JsonProperty("conversationStatus")]
        public int ConversationStatus { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// One integration log entry with a non-nullable date and an integer reference.
    /// </summary>
    public class IntegrationLog
    {
        [JsonProperty("date")]
        public DateTime Date { get; set; }

        [JsonProperty("referenceId")]
        public int ReferenceId { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }
    }

    /// <summary>
    /// No members: Newtonsoft ignores every JSON field under this key, so only whether the object
    /// was present survives.
    /// </summary>
    public class IntegrationMeta
    {
    }

    /// <summary>
    /// One message in the listing; nested collections are not initialised and remain null when
    /// their keys are absent.
    /// </summary>
    public class Kno2Message
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or a missing key is kept as null instead of 0.
        /// </summary>
        [JsonProperty("threadId")]
        public int? ThreadId { get; set; }

        [JsonProperty("organizationId")]
        public string OrganizationId { get; set; }

        [JsonProperty("originalObjectId")]
        public string OriginalObjectId { get; set; }

        [JsonProperty("attachments")]
        public List<Kno2Attachment> Attachments { get; set; }

        [JsonProperty("signers")]
        public List<Signer> Signers { get; set; }

        /// <summary>
        /// MessageDate and CreatedDate are non-nullable, while UpdatedDate accepts null.
        /// </summary>
        [JsonProperty("messageDate")]
        public DateTime MessageDate { get; set; }

        [JsonProperty("createdDate")]
        public DateTime CreatedDate { get; set; }

        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }

        [JsonProperty("fromAddress")]
        public string FromAddress { get; set; }

        [JsonProperty("toAddress")]
        public string ToAddress { get; set; }

        [JsonProperty("patientName")]
        public string PatientName { get; set; }

        [JsonProperty("properties")]
        public Properties Properties { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("body")]
        public string Body { get; set; }

        /// <summary>
        /// Uses Kno2Patient, the detailed patient shape, unlike AttachmentMeta, which uses the
        /// summary Patient class.
        /// </summary>
        [JsonProperty("patient")]
        public Kno2Patient Patient { get; set; }

        [JsonProperty("reasonForDisclosure")]
        public string ReasonForDisclosure { get; set; }

        [JsonProperty("origin")]
        public string Origin { get; set; }

        [JsonProperty("isProcessed")]
        public bool IsProcessed { get; set; }

        [JsonProperty("isUrgent")]
        public bool IsUrgent { get; set; }

        [JsonProperty("isDraft")]
        public bool IsDraft { get; set; }

        /// <summary>
        /// Status, priority, type and similar codes arrive as free strings; no enum limits their
        /// values here.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("processedType")]
        public string ProcessedType { get; set; }

        [JsonProperty("processTypes")]
        public List<string> ProcessTypes { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        [JsonProperty("channelId")]
        public string ChannelId { get; set; }

        [JsonProperty("sourceType")]
        public string SourceType { get; set; }

        /// <summary>
        /// Nullable timestamp, null when the key is absent or null.
        /// </summary>
        [JsonProperty("unprocessedNotificationSent")]
        public DateTime? UnprocessedNotificationSent { get; set; }

        [JsonProperty("attachmentSendType")]
        public string AttachmentSendType { get; set; }

        [JsonProperty("releaseTypeId")]
        public string ReleaseTypeId { get; set; }

        [JsonProperty("isNew")]
        public bool IsNew { get; set; }

        [JsonProperty("conversation")]
        public Conversation Conversation { get; set; }

        [JsonProperty("integrationLogs")]
        public List<IntegrationLog> IntegrationLogs { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("messageType")]
        public string MessageType { get; set; }

        [JsonProperty("classification")]
        public Classification Classification { get; set; }

        [JsonProperty("hispMessageIds")]
        public List<string> HispMessageIds { get; set; }
    }

    public class Moves
    {
    }

    /// <summary>
    /// Detailed patient record as Kno2 sends it, including identifiers, address and contact
    /// entries.
    /// </summary>
    public class Kno2Patient
    {
        [JsonProperty("patientId")]
        public string PatientId { get; set; }

        [JsonProperty("patientIdRoot")]
        public string PatientIdRoot { get; set; }

        /// <summary>
        /// A list of root and id pairs, held alongside the single PatientId and PatientIdRoot
        /// strings.
        /// </summary>
        [JsonProperty("patientIds")]
        public List<PatientId> PatientIds { get; set; }

        [JsonProperty("firstName")]
        public string FirstName { get; set; }

        [JsonProperty("middleName")]
        public string MiddleName { get; set; }

        [JsonProperty("lastName")]
        public string LastName { get; set; }

        [JsonProperty("suffix")]
        public string Suffix { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("visitId")]
        public string VisitId { get; set; }

        [JsonProperty("issuer")]
        public string Issuer { get; set; }

        /// <summary>
        /// Birth and visit dates stay strings, so their format is not validated during
        /// deserialization.
        /// </summary>
        [JsonProperty("birthDate")]
        public string BirthDate { get; set; }

        [JsonProperty("visitDate")]
        public string VisitDate { get; set; }

        [JsonProperty("fullName")]
        public string FullName { get; set; }

        [JsonProperty("streetAddress1")]
        public string StreetAddress1 { get; set; }

        [JsonProperty("streetAddress2")]
        public string StreetAddress2 { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("state")]
        public string State { get; set; }

        [JsonProperty("postalCode")]
        public string PostalCode { get; set; }

        [JsonProperty("country")]
        public string Country { get; set; }

        [JsonProperty("telecom")]
        public List<Telecom> Telecom { get; set; }

        [JsonProperty("integrationMeta")]
        public IntegrationMeta IntegrationMeta { get; set; }
    }

    /// <summary>
    /// One root and id pair from the patientIds array.
    /// </summary>
    public class PatientId
    {
        [JsonProperty("root")]
        public string Root { get; set; }

        [JsonProperty("id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// Properties, Rotations and Moves have no members, so their JSON content is discarded and only
    /// their presence survives as a non-null instance.
    /// </summary>
    public class Properties
    {
    }

    public class Rotations
    {
    }

    /// <summary>
    /// One signer on a message, with its type and order as integers and its own tabs and
    /// notifications.
    /// </summary>
    public class Signer
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("hostName")]
        public string HostName { get; set; }

        [JsonProperty("hostEmail")]
        public string HostEmail { get; set; }

        [JsonProperty("phoneNumber")]
        public string PhoneNumber { get; set; }

        [JsonProperty("signerType")]
        public int SignerType { get; set; }

        [JsonProperty("order")]
        public int Order { get; set; }

        [JsonProperty("role")]
        public string Role { get; set; }

        /// <summary>
        /// Both signer dates are nullable, unlike the message's CreatedDate.
        /// </summary>
        [JsonProperty("createdDate")]
        public DateTime? CreatedDate { get; set; }

        [JsonProperty("updatedDate")]
        public DateTime? UpdatedDate { get; set; }

        [JsonProperty("tabs")]
        public List<Tab> Tabs { get; set; }

        [JsonProperty("additionalNotifications")]
        public List<AdditionalNotification> AdditionalNotifications { get; set; }
    }

    /// <summary>
    /// A tab with an id, a value and a label, all strings.
    /// </summary>
    public class Tab
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }
    }

    /// <summary>
    /// One contact entry with system, use and value kept as strings.
    /// </summary>
    public class Telecom
    {
        [JsonProperty("system")]
        public string System { get; set; }

        [JsonProperty("use")]
        public string Use { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// Page edits for an attachment; only Deletions carries data, as a list of integers.
    /// </summary>
    public class Transforms
    {
        [JsonProperty("rotations")]
        public Rotations Rotations { get; set; }

        [JsonProperty("moves")]
        public Moves Moves { get; set; }

        [JsonProperty("deletions")]
        public List<int> Deletions { get; set; }
    }
}
