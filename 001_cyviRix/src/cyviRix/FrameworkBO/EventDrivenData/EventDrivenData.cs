/*
 * Names the five table model types that have feature names, and keeps one inactive flag per
 * feature. The names are the enum member names written out as strings.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.EventDrivenData
{
    public static class EDDDefinitions
    {
        public static readonly Dictionary<TableModelTypes, string> ModelTypeFeature = new Dictionary<TableModelTypes, string>()
        {
            { TableModelTypes.Appointment, "Appointment" },
            { TableModelTypes.Message, "Message" },
            { TableModelTypes.ListProductParameter, "ListProductParameter" },
            { TableModelTypes.HospitalRound, "HospitalRound" },
            { TableModelTypes.Visit, "Visit" },
        };
    }

    public class EDDProductFeatures
    {
        /// <summary>
        /// Every feature starts inactive, so a new instance reports all features off until a caller
        /// sets a flag to false.
        /// </summary>
        public EDDProductFeatures()
        {
            ProductInactive = true;
            AppointmentInactive = true;
            MessageInactive = true;
            HospitalRoundInactive = true;
            VisitInactive = true;
        }

        public bool ProductInactive { set; get; }
        /// <summary>
        /// This flag is not set in the constructor, so it starts false.
        /// </summary>
        public bool ProductInactiveChanged { set; get; }
        public bool AppointmentInactive { set; get; }        
        public bool MessageInactive { set; get; }
        public bool HospitalRoundInactive { set; get; }
        public bool VisitInactive { set; get; }
    }
}
