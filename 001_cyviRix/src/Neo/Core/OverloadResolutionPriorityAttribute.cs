namespace System.Runtime.CompilerServices
{
    /// <summary>The C# compiler's overload priority (C# 13), which .NET Framework 4.8 does not carry: among applicable
    /// members of one type, those of a higher priority are chosen first.</summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Property, Inherited = false)]
    internal sealed class OverloadResolutionPriorityAttribute : Attribute
    {
        public OverloadResolutionPriorityAttribute(int priority) { Priority = priority; }
        public int Priority { get; }
    }
}
