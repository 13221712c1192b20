using System;

namespace cyviRix.FrameworkBO.Services.Plan.Models
{
    /// <summary>
    /// A diagnosis entry of the plan tab: the visit diagnosis it stands for, its order, and whether it came from history.
    /// </summary>
    public class PlanTabDiagnosis
    {
        public Guid Uid { get; set; }
        public int DisplayOrder { get; set; }
        public bool FromHistory { get; set; }
    }
}
