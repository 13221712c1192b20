using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Appointment : AppointmentBase
    {
        /// <summary>What a change to an appointment status calls for: a cancellation fee (amount and procedure) or none.</summary>
        public class ChargeCancelationFeeCalls
        {
            public bool ChargeFee { get; set; }
            public decimal Fee { get; set; }
            public ListProcedure Procedure { get; set; }
        }

        /// <summary>A new appointment of the person's patient on the calendar, of the type (its duration in minutes sets the end).</summary>
        public static Appointment CreateAppointment(ObjectContext context, Guid appointmentUid, Guid calendarUid, Guid personUid, DateTime startDateTime, Guid appointmentTypeUid, ScheduleTypes scheduleType)
        {
            Appointment appointment = new AppointmentFactory(context).CreateObject(appointmentUid);
            Patient patient = new PatientFactory(context).FindFirst("PersonUid = {0}", personUid);
            appointment.PatientUid = patient != null ? patient.PatientUid : personUid;
            appointment.CalendarUid = calendarUid;
            appointment.AppointmentTypeUid = appointmentTypeUid;
            appointment.StartDateTime = startDateTime;
            appointment.EndDateTime = startDateTime.AddMinutes(appointment.AppointmentType != null ? appointment.AppointmentType.Duration : 0);
            appointment.ScheduleType = scheduleType;
            return appointment;
        }

        /// <summary>A fee is charged when the new status carries a cancellation fee and the appointment type names the procedure to charge.</summary>
        public ChargeCancelationFeeCalls TargetStatusCallsForChargeCancelationFee(Guid appointmentStatusUid)
        {
            ListAppointmentStatus status = new ListAppointmentStatusFactory(Context).FindFirst("AppointmentStatusUid = {0}", appointmentStatusUid);
            ListProcedure procedure = AppointmentType?.ChargeCancelationProcedure;
            decimal fee = status != null ? status.ChargeCancelationFee : 0m;
            return new ChargeCancelationFeeCalls { ChargeFee = fee > 0 && procedure != null, Fee = fee, Procedure = procedure };
        }

        /// <summary>A superbill of the appointment's patient charging the cancellation procedure, in the batch given.</summary>
        public Superbill GenerateChargeCancelationSuperbill(ChargeCancelationFeeCalls feeCalls, Guid userUid, Guid arBatchUid)
        {
            Superbill superbill = Superbill.NewPatientSuperbill(Patient.PersonUid, Context, userUid, AccountUid);
            superbill.AppointmentUid = AppointmentUid;
            superbill.PatientCaseUid = PatientCaseUid;
            superbill.SetOverrideFinancialDetails(arBatchUid, FinancialCenterUid, ServiceSiteUid, ProviderUid, ProviderUid);
            superbill.ServiceDateStart = superbill.ServiceDateEnd = StartDateTime;
            SuperbillProcedure procedure = new SuperbillProcedureFactory(Context).CreateObject();
            procedure.SuperbillUid = superbill.SuperbillUid;
            procedure.ProcedureUid = feeCalls.Procedure.ProcedureUid;
            procedure.Units = "1";
            procedure.DisplayOrder = 1;
            procedure.FeeNull = feeCalls.Fee;
            return superbill;
        }
    }

    public class AppointmentFactory : ObjectFactory<Appointment>
    {
        public AppointmentFactory(ObjectContext context) : base(context) { }
    }
}
