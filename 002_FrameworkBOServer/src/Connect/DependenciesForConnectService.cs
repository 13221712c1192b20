/*
 * Reads appointment types, active providers and service sites from the database and maps them into
 * Connect model arrays through the mapping utilities. It can also re-enable one fixed appointment
 * status. Each method opens its own object context, labelled with the method name, and disposes it
 * before returning.
 */
using FrameworkBO.Server.Connect.Utilities;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Services.Connect.Models;
using cyviRix.Prm.BusinessObject;
using log4net;
using System;
using System.Linq;

namespace FrameworkBO.Server.Connect
{
    public class DependenciesForConnectService : IDependenciesForConnectService
    {
        private readonly IAppServerDbContext _appServerDbContext;
        private readonly IConnectMappingUtilities _mappingUtilities;

        public DependenciesForConnectService(IAppServerDbContext appServerDbContext, IConnectMappingUtilities mappingUtilities)
        {
            _appServerDbContext = appServerDbContext;
            _mappingUtilities = mappingUtilities;
        }

        public AppointmentTypeForConnect[] ReadAllAppointmentTypes()
        {
            // ToArray runs inside the using block, so the lazy Select maps every row while the
            // context is still open. Returning the bare enumerable would defer mapping until after
            // disposal.
            using (Neo.Core.ObjectContext ctx = _appServerDbContext.GetDefaultObjectContext("ReadAllAppointmentTypes", null))
            {
                return new ListAppointmentTypeFactory(ctx).FindAllObjects()
                    .Select(at => { return _mappingUtilities.MapAppointmentType(at); }).ToArray();
            }
        }

        public ProviderForConnect[] ReadInternalProviders()
        {
            using (Neo.Core.ObjectContext ctx = _appServerDbContext.GetDefaultObjectContext("ReadInternalProviders", null))
            {
                // Only providers whose IsActiveUser is true are read; the {0} placeholder takes
                // the value true passed after the filter text.
                return new ViewProviderFactory(ctx).Find("IsActiveUser = {0}", true)
                    .Select(pr => { return _mappingUtilities.MapViewProvider(pr); }).ToArray();
            }
        }

        public ServiceSiteForConnect[] ReadAllServiceSites()
        {
            using (Neo.Core.ObjectContext ctx = _appServerDbContext.GetDefaultObjectContext("ReadAllServiceSites", null))
            {
                return new ListServiceSiteFactory(ctx).FindAllObjects()
                    .Select(ss => { return _mappingUtilities.MapServiceSite(ss); }).ToArray();
            }
        }

        public void SetLocalConfirmedStatusToEnabled()
        {
            using (Neo.Core.ObjectContext ctx = _appServerDbContext.GetDefaultObjectContext("SetLocalConfirmedStatusToEnabled", null))
            {
                // Looks up the status by a fixed Guid; if no such row exists, the method returns
                // without changes.
                ListAppointmentStatus confirmedAppointmentStatus = new ListAppointmentStatusFactory(ctx).FindObject(Guid.Parse("D3A581A5-2AC8-466D-B167-ADB03EB2BE24"));

                if (confirmedAppointmentStatus == null)
                {
                    return;
                }

                // Saves only when the flag actually changes, so repeated calls on an already
                // active status write nothing.
                if (confirmedAppointmentStatus.Inactive)
                {
                    confirmedAppointmentStatus.Inactive = false;
                    ctx.SaveChanges();
                }
            }
        }
    }
}
