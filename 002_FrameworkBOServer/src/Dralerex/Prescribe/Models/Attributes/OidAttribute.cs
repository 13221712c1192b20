using System;

namespace Dralerex.Prescribe.Models.Attributes
{
   /// <summary>
   /// A coding system's short code, display name and registry OID.
   /// </summary>
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class OidAttribute : Attribute
   {
      public OidAttribute(string code, string name, string oid)
      {
         Code = code;
         Name = name;
         Oid = oid;
      }
      public string Code { get; }
      public string Name { get; }
      public string Oid { get; }
   }
}
