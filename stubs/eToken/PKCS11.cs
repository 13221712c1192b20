// Stand-in for the SafeNet eToken PKCS#11 .NET wrapper (eToken.PKCS11). It drives the token's PKCS#11 library
// through Pkcs11Interop: Initialize loads the library at the given path (the ETOKEN_PKCS11_LIBRARY environment
// variable, where set, names the token's library on this machine instead, e.g. SoftHSM's), slots are those holding a
// token, and Login returns the PKCS#11 return value (0 when the PIN is accepted).
using System.Collections.Generic;
using System.Linq;
using Net.Pkcs11Interop.Common;
using Net.Pkcs11Interop.HighLevelAPI;

namespace eToken
{
    public static class PKCS11
    {
        /// <summary>PKCS#11 return values (CKR_*) the callers test for.</summary>
        public enum Return { OK = 0, PinIncorrect = 0xA0, PinInvalid = 0xA1, PinExpired = 0xA3, PinLocked = 0xA4 }

        [System.Flags]
        public enum SessionType { ReadOnly = 0, ReadWrite = 2, Serial = 4 }

        public enum LoginType { SO = 0, User = 1 }

        private static readonly Pkcs11InteropFactories factories = new Pkcs11InteropFactories();
        private static IPkcs11Library library;

        public static void Initialize(string path)
        {
            string machineLibrary = System.Environment.GetEnvironmentVariable("ETOKEN_PKCS11_LIBRARY");
            if (!string.IsNullOrEmpty(machineLibrary))
                path = machineLibrary;
            if (library == null)
                library = factories.Pkcs11LibraryFactory.LoadPkcs11Library(factories, path, AppType.MultiThreaded);
        }

        public static Slot[] GetSlotList(bool tokenPresent)
        {
            List<ISlot> slots = library.GetSlotList(tokenPresent ? SlotsType.WithTokenPresent : SlotsType.WithOrWithoutTokenPresent);
            return slots.Select(s => new Slot(s)).ToArray();
        }

        public static Session OpenSession(Slot slot, SessionType type)
        {
            return new Session(slot.Inner.OpenSession((type & SessionType.ReadWrite) != 0 ? Net.Pkcs11Interop.Common.SessionType.ReadWrite : Net.Pkcs11Interop.Common.SessionType.ReadOnly));
        }

        public class Slot
        {
            internal Slot(ISlot inner) { Inner = inner; }
            internal ISlot Inner { get; }
        }

        public class Session
        {
            private readonly ISession inner;
            internal Session(ISession inner) { this.inner = inner; }

            public int Login(LoginType type, string pin)
            {
                try
                {
                    inner.Login(type == LoginType.SO ? CKU.CKU_SO : CKU.CKU_USER, pin);
                    return 0;
                }
                catch (Pkcs11Exception ex)
                {
                    return (int)ex.RV;
                }
            }

            public void Logout()
            {
                try { inner.Logout(); } catch (Pkcs11Exception) { }
            }

            public void Close() { inner.CloseSession(); }
        }
    }
}

// The code also imports the token's PKCS#11 .NET binding (eTPKCS11DotNet) without taking a type from it.
namespace eTPKCS11DotNet
{
    internal static class NamespaceMarker { }
}
