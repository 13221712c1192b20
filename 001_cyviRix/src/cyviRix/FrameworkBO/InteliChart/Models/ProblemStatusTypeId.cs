namespace cyviRix.FrameworkBO.InteliChart.Models
{
    /// <summary>
    /// The portal's problem status ids (ProblemStatusType.Id of a family history update).
    /// </summary>
    public enum ProblemStatusTypeId
    {
        Active = 1,
        Inactive = 2,
        Resolved = 3
    }
}
