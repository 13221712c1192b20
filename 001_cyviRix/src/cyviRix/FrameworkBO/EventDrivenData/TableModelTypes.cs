namespace cyviRix.FrameworkBO.EventDrivenData
{
    /// <summary>
    /// The kinds of table whose changes event-driven data reports; stored as an int. The short names are the
    /// feature names' form of the same values.
    /// </summary>
    public enum TableModelTypes
    {
        UndefinedModelType = 0,
        AppointmentModelType = 1,
        MessageModelType = 2,
        HospitalRoundModelType = 3,
        VisitModelType = 4,
        Appointment = AppointmentModelType,
        Message = MessageModelType,
        HospitalRound = HospitalRoundModelType,
        Visit = VisitModelType,
        ListProductParameter = 5
    }
}
