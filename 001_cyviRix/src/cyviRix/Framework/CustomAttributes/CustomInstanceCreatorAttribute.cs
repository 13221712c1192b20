using System;

namespace cyviRix.Framework.CustomAttributes
{
    /// <summary>
    /// Names the type that creates instances of the marked service class (for the WCF host).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class CustomInstanceCreatorAttribute : Attribute
    {
        public CustomInstanceCreatorAttribute(Type creatorType)
        {
            CreatorType = creatorType;
        }

        public Type CreatorType { get; }
    }
}
