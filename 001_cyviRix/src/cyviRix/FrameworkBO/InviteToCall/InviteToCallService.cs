/*
 * Manages who is invited to a telehealth video appointment. It reads an appointment's active
 * participant rows, finds a person's later appointments with a patient, checks proposed contacts
 * and providers, and rewrites an appointment's invitation set. UpdateParticipants is the main
 * path: it drops unsaved participant rows in the context, validates the request, and splits the
 * requested people against the active stored rows into keep and toss lists. It then flags tossed
 * rows as uninvited, creates rows for newly kept people, and replaces pending audit rows with one
 * entry per added or changed participant row. UninvitePersonFromAppointmentList runs that path
 * once per appointment, using GetParticipants to rebuild each list without the person. All reads
 * and changes go through the ObjectContext passed in, and nothing here saves it.
 */
using AppService.Core.Models.InviteToCall;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Audit;
using cyviRix.FrameworkBO.Interfaces.InviteToCall;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Security.Cryptography;
using static cyviRix.Prm.BusinessObject.AppointmentTelehealthParticipantBase;

namespace cyviRix.FrameworkBO.InviteToCall
{
    /// <summary>
    /// Keeps no per-call state in fields, so each method works only on the context and request it
    /// is given.
    /// </summary>
    public class InviteToCallService : IInviteToCallService
    {
        private const string SevereError_InternalServerError = "Severe Error, InviteToCall Service could not continue.";
        private const string SevereError_NotLoadAnyAppointments = "Severe Error, could not load any appointments.";
        private const string SevereError_NotLoadParticipants = "Severe Error, could not load any participants.";
        private const string SevereError_NotLoadAnyPerson = "Severe Error, could not load any persons.";
        private const string SevereError_NotLoadTheAppointment = "Severe Error, could not load the appointment.";
        private const string SevereError_NotLoadPatientPerson = "Severe Error, could not load patient's person record.";
        private const string SevereError_NotLoadContatPerson = "Severe Error, could not load person table for given contact.";
        private const string SevereError_NotLoadPersonContact = "Severe Error, could not load person contacts.";
        private const string SevereError_NotLoadProvierPerson = "Severe Error, could not load person table for given provider.";
        private const string SevereError_NotLoadPatientProvider = "Severe Error, could not load patient providers.";
        private const string ErrorTooManyParticipants = "Too many participants specified.";
        /// <summary>
        /// Starts with a space because it is appended directly after "Provider" or "Contact" plus
        /// an optional comma-wrapped name built by DirectAddress.
        /// </summary>
        private const string invalidPhoneAndEmail = " does not have a 'Text Enabled' phone and does not have an email address.";
        /// <summary>
        /// Also starts with a space, and ContactVideoAllowedFailure appends the patient's name and
        /// a full stop after it.
        /// </summary>
        private const string invalidParticipation = " is not allowed to participate in video appointments with this patient";
        /// <summary>
        /// Audit type tag written on every audit row made here; TrimAudit uses it with
        /// AuditLogTable to find this service's pending audit rows.
        /// </summary>
        private static string AuditLogType = "telehealth";
        /// <summary>
        /// Evaluates to "AppointmentTelehealthParticipant". It is used as the audit table name and
        /// as the root element of the audit detail XML.
        /// </summary>
        private static string AuditLogTable = nameof(AppointmentTelehealthParticipant);

        public InviteToCallService()
        {

        }

        /// <summary>
        /// Loads the appointment, copies its patient id, then reads the appointment's participant
        /// rows that are not uninvited, sorting their participant ids into contact and provider
        /// lists. Load failures return a MajorErrorGet result with GetSuccess false and empty
        /// lists.
        /// </summary>
        public CommandResult<InviteToCallGetParticipantsResultDto> GetParticipants(ObjectContext context, InviteToCallGetParticipantsRequestDto request)
        {
            var result = new InviteToCallGetParticipantsResultDto();
            result.AppointmentId = request.AppointmentId;

            AppointmentFactory appointmentFactory = new AppointmentFactory(context);
            if (appointmentFactory == null)
            {
                return MajorErrorGet(SevereError_NotLoadAnyAppointments, request); 
            }

            Appointment appointment = appointmentFactory.FindObject(request.AppointmentId);
            if (appointment == null)
            {
                return MajorErrorGet(SevereError_NotLoadTheAppointment, request);
            }
            result.PatientId = appointment?.PatientUid ?? Guid.Empty;

            // Success is set before participants are queried, so an appointment with no
            // participant rows still returns a successful result with empty lists.
            result.GetSuccess = true;
            result.ErrorMessage = string.Empty;

            AppointmentTelehealthParticipantFactory atpfactory = new AppointmentTelehealthParticipantFactory(context);
            if (atpfactory == null)
            {
                return MajorErrorGet(SevereError_NotLoadParticipants, request);
            }

            // The {0} and {1} placeholders are filled from the object array, and comparing
            // IsUninvited with 0 keeps only active invitations.
            var participants = atpfactory.Find("AppointmentUid = {0} AND IsUninvited = {1}", new object[] { result.AppointmentId, 0 });
            if (participants == null)
            {
                return result;
            }

            // Every active row's own id is recorded. Only Contact and Provider rows add to the
            // person lists, and rows of any other type appear only in
            // AppointmentTelehealthParticipantIds.
            foreach (AppointmentTelehealthParticipant participant in participants)
            {
                result.AppointmentTelehealthParticipantIds.Add(participant.AppointmentTelehealthParticipantUid);
                switch (participant.ParticipantType)
                {
                    case ParticipantTypes.Contact:
                        result.ContactIds.Add(participant.ParticipantUid);
                        break;
                    case ParticipantTypes.Provider:
                        result.ProviderIds.Add(participant.ParticipantUid);
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the distinct ids of appointments for one patient, starting after the given time,
        /// where the given person is an active participant of the given type. An empty patient or
        /// person id returns early with a message and without GetSuccess being set.
        /// </summary>
        public CommandResult<InviteToCallGetAppointmentListByPersonResponseDto> GetAppointmentListByPerson(ObjectContext context, InviteToCallGetAppointmentListByPersonRequestDto request)
        {
            var result = new InviteToCallGetAppointmentListByPersonResponseDto();
            if (request.PatientUid == Guid.Empty)
            {
                result.ErrorMessage = "Patient Not Defined";
                return result;
            }

            if (request.PersonUid == Guid.Empty)
            {
                result.ErrorMessage = "Person Not Defined";
                return result;
            }

            var apptParticipantFactory = new AppointmentTelehealthParticipantFactory(context);
            // The start-time test is strict, so an appointment starting exactly at
            // AfterAppointmentStartDateTime is left out.
            var participants = apptParticipantFactory.Find("ParticipantUid = {0}  AND ParticipantType = {1} AND IsUninvited = {2} AND Appointment.StartDateTime > {3} AND Appointment.PatientUid = {4}", 
                new object[] { request.PersonUid, request.ParticipantType, 0, request.AfterAppointmentStartDateTime, request.PatientUid });
            // Set only once both ids passed, so an empty query result still counts as a successful
            // lookup with an empty list.
            result.GetSuccess = true;
            if (participants == null || participants.Count == 0)
            {
                return result;
            }

            foreach (AppointmentTelehealthParticipant particpant in participants)
            {
                // A person can have several active rows on one appointment, so ids are added once
                // each, in the order first seen.
                if (!result.AppointmentUidList.Contains(particpant.AppointmentUid))
                {
                    result.AppointmentUidList.Add(particpant.AppointmentUid);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes one contact from each listed appointment in turn by reading its current invitees
        /// and resubmitting the list without that person. Processing stops at the first failure,
        /// and IsSuccessful becomes true only after every appointment has been handled.
        /// </summary>
        public CommandResult<InviteToCallUninvitePersonFromAppointmentListResponseDto> UninvitePersonFromAppointmentList(ObjectContext objectContext, InviteToCallUninvitePersonFromAppointmentListRequestDto request)
        {
            var result = new InviteToCallUninvitePersonFromAppointmentListResponseDto()
            {
                AppointmentUidList = request.AppointmentUidList,
                PersonUid = request.PersonUid,
                IsSuccessful = false
            };

            if (!request.AppointmentUidList.Any())
            {
                result.ErrorMessage = "AppointmentUidList empty";
                return result;
            }

            foreach (var appointmentId in request.AppointmentUidList)
            {
                var participantGetRequest = new InviteToCallGetParticipantsRequestDto()
                {
                    AppointmentId = appointmentId
                };
                var participants = GetParticipants(objectContext, participantGetRequest);
                var participantsResult = participants.Result;
                if (!participantsResult.GetSuccess)
                {
                    result.ErrorMessage = "GetParticipants call not successfull: " + participantsResult.ErrorMessage;
                    return result;
                }
                // The person must be an active contact on every appointment in the list. A
                // provider id, or an appointment where the person is absent, stops processing with
                // this message.
                if (!participantsResult.ContactIds.Contains(request.PersonUid))
                {
                    result.ErrorMessage = "ContactIds does not contain PersonUid";
                    return result;
                }
                var contactIds = participantsResult.ContactIds;
                // Removes only the first matching entry. The reduced list then becomes the full
                // new contact list sent to UpdateParticipants.
                contactIds.Remove(request.PersonUid);
                var participantRequest = new InviteToCallParticipantsRequestDto()
                {
                    AppointmentId = appointmentId,
                    ContactIds = contactIds,
                    ProviderIds = participantsResult.ProviderIds
                };
                // Example: contacts [P, Q] and providers [R], with P being removed, send contacts
                // [Q] and providers [R]. Reconciliation then puts P's row in the toss list and
                // Univite flags it as uninvited.
                var uninvitation = UpdateParticipants(objectContext, participantRequest);
                var invitationResult = uninvitation.Result;
                // Changes already made in the context for earlier appointments in the loop are
                // left in place when a later appointment fails.
                if (!invitationResult.IsSuccessful)
                {
                    result.ErrorMessage = "UpdateParticipants call not successfull: " + invitationResult.ErrorMessage;
                    return result;
                }
            }
            result.IsSuccessful = true;
            return result;
        }

        /// <summary>
        /// Replaces an appointment's active invitation set with the request's contacts and
        /// providers, then records audit rows. Changes are made only to objects in the context, so
        /// the caller must save for them to persist.
        /// </summary>
        public CommandResult<InviteToCallParticipantsResultDto> UpdateParticipants(ObjectContext context, InviteToCallParticipantsRequestDto request)
        {
            try
            {
                // Discards participant rows created but not yet saved in this context before
                // anything is read, so reconciliation and auditing work from stored rows plus this
                // call's changes.
                DumpNewATPs(context);
                var (result, atpfactory, atp_entities) = InitalizeUpdate(context, request); 
                // A validation failure is returned as is, with its ParticipantFailures, before any
                // participant row is touched.
                if (result.Result.IsSuccessful == false) return result;

                // Reconciliation consumes both lists by removing matched entries from add_list and
                // from the loaded entities.
                var add_list = BuildAddList(request);
                (var keep_list, var toss_list) = Reconciliation(context, add_list, atp_entities);

                // Each of these two calls reloads all rows for the appointment, including
                // uninvited ones, and acts on the most recently modified row per participant.
                Univite(atpfactory, request.AppointmentId, toss_list);
                Invite(atpfactory, request.AppointmentId, keep_list);

                // Audits every added or modified participant row now in the context, using the
                // request's user id when given.
                WriteAudit(context, request.UserId);

                return result;
            }
            catch
            {
                // Any exception becomes an unsuccessful result with the general message, and
                // context changes made before the exception are not undone here.
                return MajorError(SevereError_InternalServerError, request);
            }
        }

        /// <summary>
        /// Clears this service's pending audit rows before inserting new ones, so repeated updates
        /// on one context leave one audit row per changed participant row instead of stacking
        /// entries.
        /// </summary>
        private void WriteAudit(ObjectContext context, Guid? UserUid = null, string Workstation = null)
        {
            TrimAudit(context);

            InsertAudit(context, UserUid, Workstation);
        }

        /// <summary>
        /// Writes one audit row for each participant row that is Added or Modified in the context,
        /// describing whether the participant was invited or uninvited for the appointment's
        /// patient.
        /// </summary>
        private void InsertAudit(ObjectContext context, Guid? UserUid, string Workstation)
        {
            var modifieds = GetNewModifiedList(context);
            if (modifieds == null) return;

            foreach (AppointmentTelehealthParticipant atp in modifieds)
            {
                // A row whose appointment cannot be reached is audited with an empty patient id,
                // and GetPersonName then yields an empty patient name.
                Guid patientId = atp.Appointment?.PatientUid ?? Guid.Empty;
                string patient = GetPersonName(context, patientId);
                string participant = GetPersonName(context, atp.ParticipantUid);
                string isUninvited = atp.IsUninvited ? "Uninvited" : "Invited";
                string which_way = atp.IsUninvited ? "from" : "to";

                // Example: an uninvited row gives "<participant name>, was uninvited from an
                // appointment for patient, <patient name>."; an invited row uses "invited to".
                string summary = participant + ", was " + isUninvited.ToLower()
                        + " " + which_way + " an appointment for patient, " + patient + ".";

                // The detail is an XML fragment with the table name as root, holding the
                // appointment, patient and participant ids under the element names written here.
                string detail = "<"+AuditLogTable+">"
                    + $"<Apopointment>{atp.AppointmentUid}</Apopointment>"
                    + $"<PatitientUid>{patientId}</PatitientUid>"
                    + $"<ParticipantUid>{atp.ParticipantUid}</ParticipantUid>"
                    + "</" + AuditLogTable + ">";

                // Falls back to CurrentUser when no user id was passed, and stamps the row with
                // local time from DateTime.Now.
                AuditService.WriteAuditFull(context, UserUid ?? CurrentUser(context), patientId,
                    atp.AppointmentTelehealthParticipantUid, DateTime.Now, AuditLogTable, detail, AuditLogType,
                    summary, Workstation);
            }
        }

        /// <summary>
        /// Deletes audit rows that are pending insertion in the context and carry this service's
        /// table name and type. Already stored audit rows and other audit types are not touched.
        /// </summary>
        private void TrimAudit(ObjectContext context)
        {
            var auditList = GetLocalObjects<cyviRix.Prm.BusinessObject.Audit>(context);
            foreach (cyviRix.Prm.BusinessObject.Audit audit in auditList)
            {
                if (audit.TableName == AuditLogTable
                    && audit.Type == AuditLogType
                    && audit.RowState == DataRowState.Added)
                {
                    audit.Delete();
                }
            }
        }

        /// <summary>
        /// Returns the person id of the context's loaded user object only when exactly one is
        /// loaded. Otherwise it returns Guid.Empty, including when none or several are loaded.
        /// </summary>
        private Guid CurrentUser(ObjectContext context)
        {
            Guid UserUid = Guid.Empty;

            var USER = GetLocalObjects<UserPRM>(context);
            if (USER?.Count == 1)
            {
                UserUid = USER[0].PersonUid;
            }

            return UserUid;
        }

        /// <summary>
        /// Flags each toss entry's latest row as uninvited. A participant with no row, or whose
        /// latest row is already uninvited, is skipped.
        /// </summary>
        private static void Univite(AppointmentTelehealthParticipantFactory atpf, Guid AppointmentId,
            List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)> Toss)
        {
            if (Toss == null || Toss.Count == 0) return;

            var atp_entities = atpf.Find("AppointmentUid = {0}", new object[] { AppointmentId });
            foreach (var item in Toss)
            {
                // Matches on both participant id and type, and picks the row with the newest
                // LastModifiedDate when several exist.
                var atp_entity = atp_entities
                    ?.Where(t => t.ParticipantUid == item.ParticipantUid && t.ParticipantType == item.ParticipantTypes)
                    .OrderByDescending(t => t.LastModifiedDate)
                    .FirstOrDefault();
                if (atp_entity != null && atp_entity.IsUninvited == false)
                {
                    atp_entity.IsUninvited = true;
                }
            }
        }

        /// <summary>
        /// Makes sure each keep entry has an active invitation. Nothing changes when the latest row
        /// for that participant and type is already active.
        /// </summary>
        private static void Invite(AppointmentTelehealthParticipantFactory atpf, Guid AppointmentId,
            List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)> Keep)
        {
            if (Keep == null || Keep.Count == 0) return;

            var atp_entities = atpf.Find("AppointmentUid = {0}", new object[] {AppointmentId});
            foreach (var item in Keep)
            {
                var atp_entity = atp_entities
                    ?.Where(t => t.ParticipantUid == item.ParticipantUid && t.ParticipantType == item.ParticipantTypes)
                    .OrderByDescending(t => t.LastModifiedDate)
                    .FirstOrDefault();
                // A missing or uninvited latest row causes a new row to be created instead of
                // clearing the old flag, so each re-invitation adds a row to the appointment's
                // history.
                if (atp_entity == null || atp_entity.IsUninvited)
                {
                    var atp = atpf.CreateObject();
                    atp.AppointmentUid = AppointmentId;
                    atp.ParticipantUid = item.ParticipantUid;
                    atp.ParticipantType = item.ParticipantTypes;
                    atp.IsUninvited = false;
                }
            }
        }

        /// <summary>
        /// Deletes every participant row in the context whose row state is Added, meaning created
        /// but not yet saved.
        /// </summary>
        private static void DumpNewATPs(ObjectContext context)
        {
            var appointmentTPs = GetNewList(context);
            if (appointmentTPs == null) return;

            foreach (var appointmentTP in appointmentTPs)
            {
                appointmentTP.Delete();
            }
        }

        /// <summary>
        /// Validates the request and, if it passes, returns a participant factory with the
        /// appointment's active participant rows for reconciliation. On failure the factory and the
        /// list are null, so callers must check IsSuccessful before using them.
        /// </summary>
        private (CommandResult<InviteToCallParticipantsResultDto>, AppointmentTelehealthParticipantFactory,
            IEntityObjectList<AppointmentTelehealthParticipant>) InitalizeUpdate(ObjectContext context,
            InviteToCallParticipantsRequestDto request)
        {
            var result = ValidateParticipants(context, request);
            if (result.Result.IsSuccessful == false)
            {
                return (result, null, null);
            }

            var atpf = new AppointmentTelehealthParticipantFactory(context);
            if (atpf == null)
            {
                return (MajorError(SevereError_NotLoadParticipants, request), null, null);
            }

            // Only rows that are not uninvited are loaded, so previously uninvited people count as
            // new additions in Reconciliation.
            IEntityObjectList<AppointmentTelehealthParticipant> atpEntities = atpf
                .Find("AppointmentUid = {0} AND IsUninvited = {1}", new object[] { request.AppointmentId, 0 });
            return (result, atpf, atpEntities);
        }

        /// <summary>
        /// Flattens the request into (id, type) pairs, contacts first and then providers.
        /// Duplicates are kept, and the capacity is the combined count.
        /// </summary>
        private static List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)> BuildAddList(InviteToCallParticipantsRequestDto request)
        {
            var list = new List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)>(
                    request.ContactIds.Count + request.ProviderIds.Count);
            foreach(var item in request.ContactIds)
            {
                list.Add((item, ParticipantTypes.Contact));
            }
            foreach (var item in request.ProviderIds)
            {
                list.Add((item, ParticipantTypes.Provider));
            }

            return list;
        }

        /// <summary>
        /// Returns the context's participant rows in the Added state. It returns an empty list when
        /// none match, and null only when the context returns no list.
        /// </summary>
        private static List<AppointmentTelehealthParticipant> GetNewList(ObjectContext context)
        {
            var entities = GetLocalObjects<AppointmentTelehealthParticipant>(context);
            if (entities == null) return null;

            var list = new List<AppointmentTelehealthParticipant>(entities.Count);
            foreach (var entity in entities)
            {
                if (entity.RowState == DataRowState.Added)
                {
                    list.Add(entity);
                }
            }
            return list;
        }

        /// <summary>
        /// Like GetNewList but also includes Modified rows, which covers both newly invited and
        /// newly uninvited rows for auditing.
        /// </summary>
        private static List<AppointmentTelehealthParticipant> GetNewModifiedList(ObjectContext context)
        {
            var entities = GetLocalObjects<AppointmentTelehealthParticipant>(context);
            if (entities == null) return null;

            var list = new List<AppointmentTelehealthParticipant>(entities.Count);
            foreach (var entity in entities)
            {
                if (entity.RowState == DataRowState.Added
                    || entity.RowState == DataRowState.Modified)
                {
                    list.Add(entity);
                }
            }
            return list;
        }

        /// <summary>
        /// Asks the context for its local objects of type T using a fetch specification for that
        /// type with no qualifier.
        /// </summary>
        public static IEntityObjectList<T> GetLocalObjects<T>(ObjectContext oc) where T: IEntityObject
        {
            var fetchType = new FetchSpecification(typeof(T));
            return oc.GetLocalObjects<T>(fetchType);
        }

        /// <summary>
        /// Pairs requested people with active stored rows by ParticipantUid. Matches and unmatched
        /// requests go to keep; unmatched stored rows go to toss. Example: stored [A, B] and
        /// requested [B, C]: B matches and is removed from both lists, A is left in toss, C is
        /// appended to keep, giving keep [B, C] and toss [A].
        /// </summary>
        private static (List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)> keep,
                        List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)> toss)
            Reconciliation(ObjectContext context, List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)> add_list,
            IEntityObjectList<AppointmentTelehealthParticipant> atp_entities)
        {
            var keep_list = new List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)>();
            var toss_list = new List<(Guid ParticipantUid, ParticipantTypes ParticipantTypes)>();

            // Both lists are walked backwards so RemoveAt on the current index does not shift the
            // entries still to be visited.
            int i = atp_entities.Count - 1;
            for (int db=i; db>=0; db--)
            {
                var inner = add_list.Count - 1;
                // At most one requested entry is matched per stored row because the loop breaks
                // after a match, and each matched request is removed so it cannot pair with
                // another row.
                for (int lst=inner; lst>=0 && db >= 0; lst--)
                {
                    if (atp_entities[db].ParticipantUid == add_list[lst].ParticipantUid)
                    {
                        keep_list.Add((add_list[lst].ParticipantUid, add_list[lst].ParticipantTypes)); 
                        // This removes the row from the caller's list as well, and whatever stays
                        // after the loops is what gets tossed.
                        atp_entities
                            .RemoveAt(db);
                        add_list.RemoveAt(lst);
                        break;
                    }
                }
            }

            // Toss entries take the stored row's own participant type.
            foreach(var atp in atp_entities)
            {
                toss_list.Add((atp.ParticipantUid, atp.ParticipantType));
            }

            // Requested people left unmatched are kept so Invite can create rows for them.
            foreach(var add in add_list)
            {
                keep_list.Add((add.ParticipantUid, add.ParticipantTypes));
            }

            return (keep_list, toss_list);
        }

        // NOTE: we do not have a patient id in the request as in this request it is impossible to know who's is the patient.
        public CommandResult<InviteToCallParticipantsResultDto> ValidateParticipants(ObjectContext context, InviteToCallParticipantsRequestDto request)
        {
            // At most two participants are allowed in total. For example, two contacts and one
            // provider make three and are rejected before the appointment is loaded. The patient
            // id comes from the appointment.
            if (request.ContactIds.Count + request.ProviderIds.Count > 2)
            {
                return MajorError(ErrorTooManyParticipants, request);
            }

            AppointmentFactory apptFactory = new AppointmentFactory(context);
            Appointment appt = apptFactory?.FindObject(request.AppointmentId);
            if (appt == null)
            {
                return MajorError(SevereError_NotLoadTheAppointment, request);
            }

            var result = MakeResult(request);
            result.PatientId = appt.PatientUid;
            return ProcessValidation(context, result);
        }

        /// <summary>
        /// Same limit as the appointment overload, but the patient id comes from the request and
        /// the result's AppointmentId stays Guid.Empty.
        /// </summary>
        public CommandResult<InviteToCallParticipantsResultDto> ValidateParticipants(ObjectContext context, InviteToCallParticipantsByPatientIdRequestDto request)
        {
            if (request.ContactIds.Count + request.ProviderIds.Count > 2)
            {
                return MajorError(ErrorTooManyParticipants, request);
            }

            var result = MakeResult(request);
            return ProcessValidation(context, result);
        }

        /// <summary>
        /// Loads the patient, then checks each contact and provider. A missing person or missing
        /// patient link returns a MajorError at once, and that new result carries no AppointmentId,
        /// PatientId or earlier ParticipantFailures. Communication or video-permission problems are
        /// only added as failures, so every participant is checked and all such problems are
        /// reported together.
        /// </summary>
        private InviteToCallParticipantsResultDto ProcessValidation(ObjectContext context, InviteToCallParticipantsResultDto result)
        {
            PersonFactory personFactory = new PersonFactory(context);
            if (personFactory == null)
            {
                return MajorError(SevereError_NotLoadAnyPerson, result);
            }

            Person patient = personFactory.FindObject(result.PatientId);
            if (patient == null)
            {
                return MajorError(SevereError_NotLoadPatientPerson, result);
            }

            // A contact must exist as a person and have a video-contact view row linking them to
            // the patient. That row's JoinTelehealthCall flag decides whether they may join.
            foreach (var contactId in result.ContactIds)
            {
                Person contact = personFactory.FindObject(contactId);
                if (contact == null)
                {
                    return MajorError(SevereError_NotLoadContatPerson, result);
                }

                var contactFactory = new ViewFindVideoPersonContactFactory(context);
                var vfvpc = contactFactory.FindFirst("ContactPersonUid = {0} AND PersonUid = {1}", 
                    new object[] { contactId, result.PatientId });
                if (vfvpc == null)
                {
                    return MajorError(SevereError_NotLoadPersonContact, result);
                }

                // These two checks are independent, so one contact can add two failures.
                if (!HasValidPhoneTypeOrEmail(context, contact))
                {
                    result.ParticipantFailures.Add(ContactCommunicationFailure(context, contactId));
                    result.IsSuccessful = false;
                }

                if (!vfvpc.JoinTelehealthCall)
                {
                    result.ParticipantFailures.Add(ContactVideoAllowedFailure(context, contactId, result.PatientId));
                    result.IsSuccessful = false;
                }
            }

            // A provider needs a person record, a patient-provider view row and a reachable phone
            // or email. No join flag is checked for providers.
            foreach (var providerId in result.ProviderIds)
            {
                Person provider = personFactory.FindObject(providerId);
                if (provider == null)
                {
                    return MajorError(SevereError_NotLoadProvierPerson, result);
                }

                var providerFactory = new ViewFindVideoPatientProviderFactory(context);
                var vfvpp = providerFactory.FindFirst("ProviderUid = {0} AND PatientUid = {1}",
                    new object[] { providerId, result.PatientId });
                if (vfvpp == null)
                {
                    return MajorError(SevereError_NotLoadPatientProvider, result);
                }

                if (!HasValidPhoneTypeOrEmail(context, provider))
                {
                    result.ParticipantFailures.Add(ProviderCommunicationFailure(context, providerId));
                    result.IsSuccessful = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the request's id lists into new lists so later changes to the result do not alter
        /// the request. The result starts successful with no failures, and the patient id is filled
        /// in by the caller.
        /// </summary>
        private static InviteToCallParticipantsResultDto MakeResult(InviteToCallParticipantsRequestDto request)
        { 
            var result = new InviteToCallParticipantsResultDto();
            result.AppointmentId = request.AppointmentId;
            result.PatientId = Guid.Empty;
            result.ContactIds = new List<Guid>(request.ContactIds.ToArray());
            result.ProviderIds = new List<Guid>(request.ProviderIds.ToArray());
            result.IsSuccessful = true;
            result.ErrorMessage = string.Empty;
            result.ParticipantFailures = new List<InviteToCallParticipantFailure>();
            return result;
        }

        /// <summary>
        /// Same starting result for the patient-based request, with the patient taken from the
        /// request and no appointment id.
        /// </summary>
        private static InviteToCallParticipantsResultDto MakeResult(InviteToCallParticipantsByPatientIdRequestDto request)
        {
            var result = new InviteToCallParticipantsResultDto();
            result.AppointmentId = Guid.Empty;
            result.PatientId = request.PatientId;
            result.ContactIds = new List<Guid>(request.ContactIds.ToArray());
            result.ProviderIds = new List<Guid>(request.ProviderIds.ToArray());
            result.IsSuccessful = true;
            result.ErrorMessage = string.Empty;
            result.ParticipantFailures = new List<InviteToCallParticipantFailure>();
            return result;
        }

        /// <summary>
        /// A person is reachable when at least one phone has an SMS-enabled type or either email
        /// field is non-empty.
        /// </summary>
        private static bool HasValidPhoneTypeOrEmail(ObjectContext context, Person p)
        {
            var phones = GetSmsEnabledPhones(context, p);
            if (phones.Count > 0)
            {
                return true;
            }

            if (!string.IsNullOrEmpty(p.Email1) || !string.IsNullOrEmpty(p.Email2))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Copies the given ids into a list and fetches the phone types whose PhoneTypeUid is in
        /// that list with a single IN query.
        /// </summary>
        public static IList<ListPhoneType> GetPhoneTypeList(ObjectContext objectContext, IEnumerable<Guid> phoneTypeUidList)
        {
            FetchSpecification fetchSpecification = new FetchSpecification();

            DynamicQualifier qualifier = new DynamicQualifier();
            List<Guid> uids = new List<Guid>();
            foreach(Guid id in phoneTypeUidList)
            {
                uids.Add(id);
            }
            qualifier.AppendInCondition("PhoneTypeUid", uids);
            fetchSpecification.Qualifier = qualifier.Qualifer;
            ListPhoneTypeFactory listPhoneTypeFactory = new ListPhoneTypeFactory(objectContext);
            var list = listPhoneTypeFactory.Find(fetchSpecification);
            return list.ToList();
        }

        /// <summary>
        /// Collects the person's four phone slots that have a number and returns those whose phone
        /// type has SmsEnabledDefault set. Example: a mobile-type Phone1, an empty Phone2 and a
        /// home-type Phone3 with SMS off return only Phone1.
        /// </summary>
        public static IList<Phone> GetSmsEnabledPhones(ObjectContext context, Person person)
        {
            var possibles = new List<Phone>();
            var phones = new List<Phone>();
            if (!string.IsNullOrEmpty(person.Phone1.PhoneNumber))
            {
                phones.Add(person.Phone1);
            }
            if (!string.IsNullOrEmpty(person.Phone2.PhoneNumber))
            {
                phones.Add(person.Phone2);
            }
            if (!string.IsNullOrEmpty(person.Phone3.PhoneNumber))
            {
                phones.Add(person.Phone3);
            }
            if (!string.IsNullOrEmpty(person.Phone4.PhoneNumber))
            {
                phones.Add(person.Phone4);
            }

            // The type list is fetched once and then filtered, so only SMS-enabled type ids are
            // matched against each phone.
            IEnumerable<ListPhoneType> phoneTypes = 
                GetPhoneTypeList(context, phones.Select(item => item.PhoneTypeUid)).Where(item => item.SmsEnabledDefault);
            foreach (var item in phones)
            {
                if (phoneTypes.Select(phoneType => phoneType.PhoneTypeUid).Contains(item.PhoneTypeUid))
                {
                    possibles.Add(item);
                }
            }
            return possibles;
        }

        /// <summary>
        /// Builds a provider failure whose message reads "Provider, &lt;name&gt;, does not
        /// have...", or "Provider does not have..." when no name is found.
        /// </summary>
        private InviteToCallParticipantFailure ProviderCommunicationFailure(ObjectContext context, Guid providerId)
        {
            var (failure, providerName) = CreateFailure(context, providerId, ParticipantTypes.Provider);
            failure.ErrorMessage = "Provider" + DirectAddress(providerName) + invalidPhoneAndEmail;
            return failure;
        }

        private InviteToCallParticipantFailure ContactCommunicationFailure(ObjectContext context, Guid contactId)
        {
            var (failure, contactName) = CreateFailure(context, contactId, ParticipantTypes.Contact);
            failure.ErrorMessage = "Contact" + DirectAddress(contactName) + invalidPhoneAndEmail;
            return failure;
        }

        /// <summary>
        /// Message example: "Contact, &lt;contact&gt;, is not allowed to participate in video
        /// appointments with this patient, &lt;patient&gt;."; each name part is dropped when that
        /// name is empty.
        /// </summary>
        private InviteToCallParticipantFailure ContactVideoAllowedFailure(ObjectContext context, Guid contactId, Guid patientId)
        {
            string patientName = GetPersonName(context, patientId);
            var (failure, contactName) = CreateFailure(context, contactId, ParticipantTypes.Contact);
            failure.ErrorMessage = "Contact" + DirectAddress(contactName) + invalidParticipation + HalfDirectAddress(patientName) + ".";
            return failure;
        }

        /// <summary>
        /// Starts a failure entry for the given person and type and also returns the person's
        /// display name for use in the message.
        /// </summary>
        private (InviteToCallParticipantFailure, string ProperName) CreateFailure(ObjectContext context, Guid contactId,
            ParticipantTypes type)
        {
            InviteToCallParticipantFailure failure = new InviteToCallParticipantFailure();
            failure.PersonId = contactId;
            failure.ParticipantType = type;
            var contactName = GetPersonName(context, contactId);
            return (failure, contactName);
        }

        /// <summary>
        /// Builds a failed GetParticipants result that keeps the requested appointment id, has
        /// empty id lists and uses Guid.Empty unless a patient id is given.
        /// </summary>
        private InviteToCallGetParticipantsResultDto MajorErrorGet(string errorMessage, InviteToCallGetParticipantsRequestDto request, Guid? patientId = null)
        {
            var result = new InviteToCallGetParticipantsResultDto();
            result.AppointmentId = request.AppointmentId;
            result.GetSuccess = false;
            result.ErrorMessage = errorMessage;
            result.ContactIds = new List<Guid>(0);
            result.ProviderIds = new List<Guid>(0);
            result.PatientId = patientId ?? Guid.Empty;
            return result;
        }

        /// <summary>
        /// The request is dynamic, so any passed object must expose ContactIds and ProviderIds at
        /// run time or the call throws. The appointment id is kept only for an
        /// InviteToCallParticipantsRequestDto; any other type, including a result DTO, gives
        /// Guid.Empty.
        /// </summary>
        private InviteToCallParticipantsResultDto MajorError(string errorMessage, dynamic request, Guid? patientId = null)
        {
            var result = new InviteToCallParticipantsResultDto();
            result.AppointmentId = request is InviteToCallParticipantsRequestDto? request.AppointmentId : Guid.Empty;
            result.IsSuccessful = false;
            result.ErrorMessage = errorMessage;
            result.ContactIds = new List<Guid>(request.ContactIds.ToArray());
            result.ProviderIds = new List<Guid>(request.ProviderIds.ToArray());
            result.PatientId = patientId ?? Guid.Empty;
            return result;
        } 

        /// <summary>
        /// Returns the person's FullDisplayName, or an empty string when no person is found for the
        /// id.
        /// </summary>
        private string GetPersonName(ObjectContext context, Guid PersonUid)
        {
            var personFactory = new PersonFactory(context);
            var person = personFactory?.FindObject(PersonUid);
            if (person == null) return string.Empty;

            return person.FullDisplayName;
        }

        /// <summary>
        /// Ordinal, case-insensitive comparison that returns false whenever the first string is
        /// null or empty, even if the second one is also empty.
        /// </summary>
        public static bool IsNotNullAndEqualsIgnoreCase(string str1, string str2)
        {
            return (!string.IsNullOrEmpty(str1) && str1.Equals(str2, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Wraps a name as ", Name," for insertion after a noun, or returns an empty string so the
        /// message reads without a name.
        /// </summary>
        private static string DirectAddress(string ProperName)
        {
            if (string.IsNullOrEmpty(ProperName)) return string.Empty;
            return ", " + ProperName + ",";
        }

        /// <summary>
        /// Like DirectAddress but without the trailing comma, for a name at the end of a sentence.
        /// </summary>
        private static string HalfDirectAddress(string ProperName)
        {
            if (string.IsNullOrEmpty(ProperName)) return string.Empty;
            return ", " + ProperName;
        }
    }
}
