/*
 * Normalizes outage details and supplies a default. SetMissingData replaces null lists with empty
 * ones and then derives CurrentOutage. IsEmpty tests whether all three lists are empty, and
 * CreateDefaultOutageStatus builds the "System is Stable" status used when nothing is reported.
 */
using AppService.Core.Models.SystemStatus;
using FrameworkBO.Server.Interfaces.SystemStatus;
using System.Collections.Generic;
using System.Linq;

namespace FrameworkBO.Server.SystemStatus
{
    public class SystemStatusOutageCreator : ISystemStatusOutageCreator
    {
        public const string DefaultSystemStatusOutageText = "System is Stable";
        /// <summary>
        /// CurrentOutage is NoNotifications, even though Restored holds one entry with the default
        /// text.
        /// </summary>
        public SystemStatusOutageDetails CreateDefaultOutageStatus()
        {
            var systemStatusOutageDetail = new SystemStatusOutageDetail() { Text = DefaultSystemStatusOutageText, OutageStatusLevel = SystemStatusOutageType.ApplicationIsAvailable };
            var systemStatusOutageDetails = new List<SystemStatusOutageDetail>() { systemStatusOutageDetail };
            return new SystemStatusOutageDetails {
                CurrentOutage = SystemStatusOutageType.NoNotifications,
                Restored = systemStatusOutageDetails 
            };
        }

        /// <summary>
        /// FixNulls must run first, because SetIndication calls Any on each list and would throw on
        /// a null one.
        /// </summary>
        public void SetMissingData(SystemStatusOutageDetails outagesDto)
        {
            FixNulls(outagesDto);
            SetIndication(outagesDto);
        }

        public bool IsEmpty(SystemStatusOutageDetails outagesDto)
        {
            if(outagesDto == null)
            {
                return true;
            }
            // Expects non-null lists, as FixNulls leaves them.
            return !outagesDto.Critical.Any() && !outagesDto.Caution.Any() && !outagesDto.Restored.Any();
        }

        public void SetIndication(SystemStatusOutageDetails outagesDto)
        {
            // An Ignore value is kept as set and never recomputed.
            if (outagesDto == null || outagesDto.CurrentOutage == SystemStatusOutageType.Ignore)
            {
                return;
            }

            // The highest level wins: Critical, then Caution, then Restored. Example: one Caution
            // and one Restored entry give Caution; all three empty give NoNotifications.
            if (outagesDto.Critical.Any())
            {
                outagesDto.CurrentOutage = SystemStatusOutageType.ApplicationIsDown;
            }
            else if (outagesDto.Caution.Any())
            {
                outagesDto.CurrentOutage = SystemStatusOutageType.Caution;
            }
            else if (outagesDto.Restored.Any())
            {
                outagesDto.CurrentOutage = SystemStatusOutageType.ApplicationIsAvailable;
            }
            else
            {
                outagesDto.CurrentOutage = SystemStatusOutageType.NoNotifications;
            }
        }

        /// <summary>
        /// Null input is left alone, and existing lists, even empty ones, are kept.
        /// </summary>
        public void FixNulls(SystemStatusOutageDetails outagesDto)
        {
            if(outagesDto == null)
            {
                return;
            }
            if(outagesDto.Critical == null)
            {
                outagesDto.Critical = new List<SystemStatusOutageDetail>();
            }
            if(outagesDto.Caution == null)
            {
                outagesDto.Caution = new List<SystemStatusOutageDetail>();
            }
            if(outagesDto.Restored == null)
            {
                outagesDto.Restored = new List<SystemStatusOutageDetail>();
            }
        }
    }
}
