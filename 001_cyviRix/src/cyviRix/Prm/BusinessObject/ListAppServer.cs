/*
 * Maps a list row of an application server. It holds the server and service names, the database
 * server and database name, an install path, a port, type and version strings, and a
 * last-connected date. Each property reads and writes its column through GetValue and SetValue.
 * The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAppServer : EntityObject
    {
        public Guid ListAppServerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AppServerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AppServiceName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DBName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DBServerName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InstallPath { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Non-nullable here, so a row read through this property always yields a DateTime value.
        /// </summary>
        public DateTime LastConnectedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public int Port { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Type { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Version { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListAppServerFactory : ObjectFactory<ListAppServer>
    {
        public ListAppServerFactory(ObjectContext context) : base(context) { }
    }
}
