/*
 * Moves appointment data between the local database and a remote connect service in both
 * directions. GetUpcommingAppointmentsNotYetSentToConnectService selects and maps appointments
 * that still lack a connect record. CreateAppointmentConnectRecords turns such a list into connect
 * records, so those appointments drop out of the next selection. SetLocalAppointmentStatusIfNeeded
 * applies a remote canceled or confirmed status to one appointment, using SetAppointmentNote and
 * LateUpdateIsNotAllowed as helpers. Each method that touches the database opens and disposes its
 * own ObjectContext, and the three logging methods catch and log exceptions instead of throwing.
 */
using AppService.Core.Models.Security;
using AppService.Frameworks.Core.Mappers;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities;
using cyviRix.FrameworkBO.Services.Connect.Providers.VALVIVEX;
using cyviRix.FrameworkBO.Services.Appointments;
using cyviRix.FrameworkBO.Services.Connect;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Log = log4net;
using cyviRix.FrameworkBO.Interfaces;
using Guard = Ardalis.GuardClauses.Guard;

namespace cyviRix.FrameworkBO.Services.Appointments
{
    public class AppointmentForConnectService : IAppointmentForConnectService
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IAutoTypeMapper<Appointment, AppointmentForConnect> _appointmentMapper;
        /// <summary>
        /// Used only to build the object serialized into each connect record's payload.
        /// </summary>
        private readonly IValvivexConnectMappingUtilities _mappingUtilities;

        public AppointmentForConnectService(
            IAppServerDbContext appServerDbContext,
            IAutoTypeMapper<Appointment, AppointmentForConnect> appointmentMapper,
            IValvivexConnectMappingUtilities mappingUtilities)
        {
            _appServerDbContext = appServerDbContext;
            _appointmentMapper = appointmentMapper;
            _mappingUtilities = mappingUtilities;
        }

        /// <summary>
        /// An appointment qualifies when it starts on or after NeoDate.Today, has no related
        /// connect record yet, and has a non-empty PatientUid; each one that qualifies is passed
        /// through the injected mapper.
        /// </summary>
        public IEnumerable<AppointmentForConnect> GetUpcommingAppointmentsNotYetSentToConnectService(Log.ILog log)
        {
            log.Debug("AppointmentForConnectService - GetUpcommingAppointmentsNotYetSentToConnectService - Start");

            try
            {
                // The using block disposes this context on return, so the deferred Where/Select
                // chain must be materialized with ToList before leaving the block.
                using (ObjectContext objectContext = _appServerDbContext.DBContext.GetObjectContext("AppointmentService.GetUpcommingAppointmentsNotYetSentToConnectService"))
                {
                    var appointmentFactory = new AppointmentFactory(objectContext);

                    var appointmentCollection = appointmentFactory.Find("StartDateTime >= {0}", NeoDate.Today);
                    // An empty related collection means CreateAppointmentConnectRecords has not
                    // yet stored a record for this appointment.
                    var appointments = appointmentCollection
                        .Where(a => a.RelAppointmentConnectAppointment.Count == 0);

                    appointments = appointments.Where(a => a.PatientUid != Guid.Empty);

                    var appointmentForConnects = appointments.Select(a => _appointmentMapper.Map(a));

                    log.Info($"AppointmentForConnectService - Counts All: {appointmentCollection.Count()} Filtered: {appointments.Count()} Mapped: {appointmentForConnects.Count()}");

                    return appointmentForConnects.ToList();
                }
            }
            catch (Exception ex)
            {
                // Any failure yields an empty list, so the caller sees nothing to send rather than
                // an exception.
                log.Error("AppointmentForConnectService - GetUpcommingAppointmentsNotYetSentToConnectService - Exception", ex);
                return new List<AppointmentForConnect>();
            }
            finally
            {
                log.Debug("AppointmentForConnectService - GetUpcommingAppointmentsNotYetSentToConnectService - End");
            }
        }

        /// <summary>
        /// Adds a connect record per listed appointment, all in one context, and commits them
        /// together with a single SaveChanges at the end.
        /// </summary>
        public void CreateAppointmentConnectRecords(IEnumerable<AppointmentForConnect> appointmentList, Log.ILog log)
        {
            log.Debug("AppointmentForConnect - CreateAppointmentConnectRecords - Start");

            try
            {
                using (ObjectContext objectContext = _appServerDbContext.DBContext.GetObjectContext("AppointmentService.CreateAppointmentConnectRecord"))
                {
                    RelAppointmentConnectFactory appointmentConnectFactory = new RelAppointmentConnectFactory(objectContext);

                    // If no schedule matches, reading JobScheduleUid below throws, and the catch
                    // block logs it, so nothing is saved.
                    JobSchedule jobSchedule = new JobScheduleFactory(objectContext)
                            .FindFirst("JobUid={0}", SystemGuid.ValvivexConnectJobUid);

                    // A null DateEnded picks the run of this job that has not finished yet.
                    JobHistory jobHistory = new JobHistoryFactory(objectContext)
                            .FindFirst("JobScheduleUid={0} and DateEnded = {1}", jobSchedule.JobScheduleUid, null);

                    foreach (var appointmentFieldsToUse in appointmentList)
                    {
                        // The appointment is reloaded only so its LastModifiedDate can be compared
                        // with the open run's start.
                        var appointment = new AppointmentFactory(objectContext).FindObject(appointmentFieldsToUse.Id);

                        // A record is created when no run is open, or when the open run started at
                        // or after the appointment's last change. Example: a run started at 10:00
                        // covers an appointment modified at 09:30, but skips one modified at
                        // 10:15, which still has no connect record and qualifies for a later
                        // selection.
                        if (jobHistory == null || (jobHistory != null && jobHistory.DateStarted >= appointment.LastModifiedDate))
                        {
                            // The payload stored in RecordXml is JSON text produced by Json.NET.
                            var connectRecord = JsonConvert.SerializeObject(_mappingUtilities.MapAppointment(appointmentFieldsToUse));
                            var appointmentConnect = appointmentConnectFactory.CreateObject();

                            appointmentConnect.AppointmentUid = appointmentFieldsToUse.Id;
                            appointmentConnect.RecordXml = connectRecord;
                            appointmentConnect.OptOut = ValvivexConnectSettingsUtility.IsOptedOut(appointmentFieldsToUse);
                        }
                    }

                    // An exception before this call leaves every record in this batch unsaved.
                    objectContext.SaveChanges();

                    log.Info($"AppointmentForConnect - CreateAppointmentConnectRecords - Created: {appointmentList.Count()}");
                }
            }
            catch (Exception ex)
            {
                log.Error("AppointmentForConnect - CreateAppointmentConnectRecords - Exception", ex);
            }
            finally
            {
                log.Debug("AppointmentForConnect - CreateAppointmentConnectRecords - End");
            }
        }

        /// <summary>
        /// Convenience overload that supplies SetAppointmentNote as the note writer.
        /// </summary>
        public void SetLocalAppointmentStatusIfNeeded(Guid appointmentUid, ConnectAppointmentStatus status, Log.ILog log)
        {
            SetLocalAppointmentStatusIfNeeded(appointmentUid, status, SetAppointmentNote, log);
        }

        /// <summary>
        /// The local appointment only ever moves toward the remote state. A remote cancel or
        /// confirm is copied when the local flag differs, but a local cancel or confirm is never
        /// undone when the remote side reports false. The note callback receives which of the two
        /// changes happened.
        /// </summary>
        public void SetLocalAppointmentStatusIfNeeded(Guid appointmentUid, ConnectAppointmentStatus status,
            Action<Appointment, bool, bool> setAppointmentNote, Log.ILog log)
        {
            log?.Debug($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - Start - Appointment: {appointmentUid}");

            try
            {
                var recordUpdated = false;
                var confirmUpdated = false;
                using (ObjectContext objectContext = _appServerDbContext.GetDefaultObjectContext("SetLocalAppointmentStatus"))
                {
                    var appointmentFactory = new AppointmentFactory(objectContext);

                    var appointment = appointmentFactory.FindObject(appointmentUid);

                    // Nothing is changed or saved for an unknown appointment id.
                    if (appointment == null)
                    {
                        log?.Warn($"Appointment: {appointmentUid} not found - should never happen");
                        return;
                    }

                    // Once the late-update rule applies, neither status is changed.
                    if (LateUpdateIsNotAllowed(objectContext, appointment))
                    {
                        log?.Info("AppointmentForConnectService - Appointment start time has passed or Patient has checked in. " +
                                                        $"Appt Time: {appointment.StartDateTimeUtc}, Check-In Time: {appointment.CheckinDateTime}, Current Time: {DateTime.UtcNow}");
                        return;
                    }

                    // Canceled Status
                    var localCanceled = appointment.AppointmentStatusUid != Guid.Empty
                        && appointment.AppointmentStatus.IsCanceledStatus;
                    // The empty-Guid check comes first so AppointmentStatus is read only when a
                    // status is assigned.
                    var remoteCanceled = status.Canceled;
                    log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - LocalCanceled: {localCanceled} RemoteCanceled: {remoteCanceled}");
                    // Cases: equal flags change nothing; local false with remote true cancels;
                    // local true with remote false also changes nothing.
                    if (localCanceled == remoteCanceled)
                    {
                        log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - Canceled status same local and remote - no action needed");
                    }
                    else if (remoteCanceled) // update local with remote record when different
                    {
                        appointment.AppointmentStatusUid = SystemGuid.CancelledAppointmentStatusUid;
                        recordUpdated = true;
                        log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - Set appointment to canceled");
                    }

                    // Confirmed Status
                    var localConfirmed = appointment.CallConfirmStatusUid != Guid.Empty
                        && appointment.CallConfirmStatusUid == SystemGuid.IVRCCStatus_Confirmed;
                    // Local counts as confirmed only when CallConfirmStatusUid equals the
                    // confirmed system value.
                    var remoteConfirmed = status.Confirmed;
                    log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - LocalConfirmed: {localConfirmed} RemoteConfirmed: {remoteConfirmed}");
                    if (localConfirmed == remoteConfirmed)
                    {
                        log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - Confimred status same local and remote - no action needed");
                    }
                    else if (remoteConfirmed)
                    {
                        // Confirming also replaces AppointmentStatusUid, unless the remote status is
                        // also canceled, in which case the canceled status is kept.
                        confirmUpdated = true;
                        appointment.CallConfirmStatusUid = SystemGuid.IVRCCStatus_Confirmed;
                        if (!remoteCanceled)
                        {
                            appointment.AppointmentStatusUid = Guid.Parse("D3A581A5-2AC8-466D-B167-ADB03EB2BE24");
                        }
                        log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - Set appointment to confirmed");
                    }

                    // The note is written before SaveChanges, so the note and the status changes
                    // are committed together.
                    if (recordUpdated || confirmUpdated)
                    {
                        // recordUpdated is passed as the canceled flag because it is set only by
                        // the cancel branch.
                        setAppointmentNote(appointment, recordUpdated, confirmUpdated);

                        objectContext.SaveChanges();
                        log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded Appointmetn: {appointment.AppointmentUid} Status: {appointment.AppointmentStatusUid} ");
                    }
                    else
                    {
                        log?.Info($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - No action needed");
                    }
                }
            }
            catch (Exception ex)
            {
                log?.Error($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - Exception - Appointment: {appointmentUid}", ex);
            }
            finally
            {
                log?.Debug($"AppointmentForConnectService - SetLocalAppointmentStatusIfNeeded - End - Appointment: {appointmentUid}");
            }
        }

        /// <summary>
        /// Appends a timestamped status line to Notes, using server-local DateTime.Now with a
        /// 12-hour clock and AM/PM, such as "yyyy-MM-dd @ hh:mm tt - Confirmed by Patient". If both
        /// flags are false, Notes is left untouched.
        /// </summary>
        public void SetAppointmentNote(Appointment appointment, bool canceled, bool confirmed)
        {
            if (canceled || confirmed)
            {
                var dateDisplayForm = "yyyy-MM-dd @ hh:mm tt";
                var prefix = DateTime.Now.ToString(dateDisplayForm);

                // A blank-line separator is added only when notes already exist, so the first note
                // has no leading newlines.
                if (!string.IsNullOrEmpty(appointment.Notes))
                {
                    appointment.Notes = appointment.Notes + Environment.NewLine + Environment.NewLine;
                }

                // Both flags give "Canceled by Patient:Confirmed by Patient"; a single flag gives
                // just its own phrase.
                var statusText =
                    (canceled ? "Canceled by Patient" : "")
                    + (canceled && confirmed ? ":" : "")
                    + (confirmed ? "Confirmed by Patient" : "")
                    ;

                appointment.Notes = appointment.Notes + prefix + " - " + statusText;
            }
        }

        /// <summary>
        /// While the product parameter exists, an update is late once the appointment has started or
        /// the patient has checked in; the parameter's value is not looked at.
        /// </summary>
        public bool LateUpdateIsNotAllowed(ObjectContext oc, Appointment appt)
        {
            var showBackButtonParam = new ListProductParameterFactory(oc)
                .FindFirst("ParameterName='VALVIVEXConnectionNoLateApptUpdate'");

            // StartDateTime is compared with local DateTime.Now. Example: with the parameter
            // present, an appointment that started five minutes ago returns true; without the
            // parameter, the result is always false.
            if (showBackButtonParam != null
                && (appt.StartDateTime <= DateTime.Now || appt.CheckinDateTimeNull.HasValue))
            {
                return true;
            }
            return false;
        }
    }
}
