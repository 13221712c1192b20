namespace cyviRix.FrameworkBO.ActionsEngine.Enums
{
    /// <summary>
    /// This conjunction to be applied to a set of expected values in a result set with all other expected values in the result set
    /// </summary>
    public enum RuleConjunction
    {
        /// <summary>
        /// Chooses whether every expected value must match, or any one of them.
        /// </summary>
        AND,
        OR
    }


}
