using System;
using System.Collections.Generic;
using FrameworkBO.EventDrivenData.Interfaces;
using cyviRix.Framework.Context;

namespace FrameworkBO.Server.EventDrivenData.TableDependency
{
    /// <summary>
    /// The server's event-driven-data listener: one table dependency per watched table (appointments, table requests,
    /// hospital rounds, product parameters, messages, visits), each reporting the changes it is told of to the client
    /// profiles. The start sets it going with the server's database context; disposing it stops every dependency.
    /// </summary>
    public sealed class EventDrivenDataListener : IDisposable
    {
        private readonly List<IDisposable> _dependencies = new List<IDisposable>();

        private EventDrivenDataListener()
        {
        }

        public AppointmentDependency Appointments { get; private set; }
        public EDDTableRequestDependency TableRequests { get; private set; }
        public HospitalRoundDependency HospitalRounds { get; private set; }
        public ListProductParameterDependency ProductParameters { get; private set; }
        public MessageDependency Messages { get; private set; }
        public VisitDependency Visits { get; private set; }

        /// <summary>
        /// Creates and starts the dependencies on the database <paramref name="dbContext"/> connects to.
        /// </summary>
        public static EventDrivenDataListener Start(DBContext dbContext, IEDDClientProfileService clientProfiles)
        {
            var connectionString = dbContext.ConnectString;
            var listener = new EventDrivenDataListener
            {
                Appointments = new AppointmentDependency(dbContext, connectionString, clientProfiles),
                TableRequests = new EDDTableRequestDependency(connectionString, clientProfiles),
                HospitalRounds = new HospitalRoundDependency(dbContext, connectionString, clientProfiles),
                ProductParameters = new ListProductParameterDependency(connectionString, clientProfiles),
                Messages = new MessageDependency(dbContext, connectionString, clientProfiles),
                Visits = new VisitDependency(dbContext, connectionString, clientProfiles),
            };
            listener.Appointments.Start();
            listener.TableRequests.Start();
            listener.HospitalRounds.Start();
            listener.ProductParameters.Start();
            listener.Messages.Start();
            listener.Visits.Start();
            listener._dependencies.AddRange(new IDisposable[] { listener.Appointments, listener.TableRequests, listener.HospitalRounds, listener.ProductParameters, listener.Messages, listener.Visits });
            return listener;
        }

        public void Dispose()
        {
            _dependencies.ForEach(d => d.Dispose());
            _dependencies.Clear();
        }
    }
}
