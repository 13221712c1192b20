/*
 * Rule data for the three control states; any may be null.
 */
namespace cyviRix.FrameworkBO.ActionsEngine.Dtos
{
    public class ActionStates
    {
        public ActionData Visible { get; set; }
        public ActionData Required { get; set; }
        public ActionData Disabled { get; set; }
    }
}
