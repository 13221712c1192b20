/*
 * Disposable holder of an FDB data connection exposed through one property.
 */
using System;
using FDBDataConnection;

namespace FrameworkBO.MobileNeo
{
    public interface IFdbContext : IDisposable
    {
        FDBConnection Connection { get; }
    }
}
