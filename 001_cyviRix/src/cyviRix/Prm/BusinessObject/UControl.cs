namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The chart controls a history group can be shown in (ListHistoryGroup.ClassTypeID holds one of these ids).
    /// </summary>
    public static class UControl
    {
        public enum Control_ID_Types
        {
            PatientProcedureHistory = 1
        }
    }
}
