/*
 * Groups the argument objects for charge ticket service operations: adding and deleting visit
 * procedures and getting details, each carrying the current user plus the data that operation
 * needs.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.Security;
using AppService.Core.Models.Users.Settings;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO.ChargeTicket;

namespace cyviRix.FrameworkBO.Interfaces.ChargeTicket
{
    public class ChargeTicketServiceArguments
    {
        /// <summary>
        /// This class is used to inject dependancies for service Run Methods
        /// </summary>

        public class AddVisitProcedureArgs
        {
            public CurrentUserDto User { get; set; }
            public Guid VisitId { get; set; }
            public CurrentUserSettingsDto CurrentUserSettings { get; set; }
            public IEnumerable<IChargeTicketServiceOrderDto> ServiceOrders { get; set; }
            public Guid? DstConfigId { get; set; }
            /// <summary>
            /// Starts as an empty list, so callers can add restricted visit ids without creating
            /// the list first; the setter can still replace it with null.
            /// </summary>
            public List<Guid> RestrictedVisitIds { get; set; } = new List<Guid>();
        }

        public class DeleteVisitProcedureArgs
        {
            public CurrentUserDto User { get; set; }
            public IEnumerable<IChargeTicketServiceOrderDto> ServiceOrders { get; set; }
            /// <summary>
            /// Same empty default as in AddVisitProcedureArgs.
            /// </summary>
            public List<Guid> RestrictedVisitIds { get; set; } = new List<Guid>();
        }

        public class GetDetailsArgs
        {
            public CurrentUserDto User { get; set; }
            public Guid VisitId { get; set; }
            public ChargeTicketConfig ChargeTicketConfig { get; set; }
            public TokenType CurrentUserTokenType { get; set; }
        }
    }
}
