/*
 * Declares an empty, sealed, internal marker attribute in the namespace the C# compiler checks.
 * The compiler treats types marked with it as embedded in this assembly, so other assemblies that
 * reference this one don't see them.
 */
namespace Microsoft.CodeAnalysis
{
    [global::System.Runtime.CompilerServices.CompilerGenerated]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Struct | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Field | global::System.AttributeTargets.Event | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Delegate)]
    internal sealed class EmbeddedAttribute : global::System.Attribute
    {
    }
}
