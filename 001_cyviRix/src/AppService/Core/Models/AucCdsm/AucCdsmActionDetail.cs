/*
 * One detail line: its text and a DetailType giving its kind.
 */
namespace AppService.Core.Models.AucCdsm
{
    public class AucCdsmActionDetail
    {
        /// <summary>
        /// Action is value 0, so a new detail defaults to Action.
        /// </summary>
        public enum DetailsTypes
        {
            Action,
            ActionError,
            VisitProcAction,
            VisitProcActionDebug,
            VisitProcAdd,
            VisitProcDelete
        }

        public string Detail { get; set; }
        public AucCdsmActionDetail.DetailsTypes DetailType { get; set; }
    }
}
