namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>A patient procedure record as the most-recent reduction walks it: marked once it has been grouped.</summary>
    public interface IPatientProcedure
    {
        bool IsProcessed { get; set; }
    }
}
