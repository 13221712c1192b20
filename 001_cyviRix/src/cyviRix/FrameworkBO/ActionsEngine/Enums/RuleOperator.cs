namespace cyviRix.FrameworkBO.ActionsEngine.Enums
{
    /// <summary>
    /// This will be the test operator for the value in result set when compared to the expected values.
    /// </summary>
    public enum RuleOperator
    {
        /// <summary>
        /// Compares a result-set value with an expected value; the ordering operators assume values
        /// that can be ordered.
        /// </summary>
        Equals,
        NotEquals,
        LessThan,
        LessThanEquals,
        GreaterThan,
        GreaterThanEquals
    }
}
