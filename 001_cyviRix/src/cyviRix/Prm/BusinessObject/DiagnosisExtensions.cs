namespace cyviRix.Prm.BusinessObject
{
    public static class DiagnosisExtensions
    {
        /// <summary>Whether one of the diagnosis' codes falls in the definition.</summary>
        public static bool IsInRange(this IDiagnosis diagnosis, IDiagnosisSearchDefinition definition)
        {
            return definition != null && (definition.Includes(diagnosis.Code) || definition.Includes(diagnosis.Code9) || definition.Includes(diagnosis.Code10));
        }
    }
}
