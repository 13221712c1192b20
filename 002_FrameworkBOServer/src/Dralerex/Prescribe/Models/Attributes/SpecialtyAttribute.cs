/*
 * Tags a field with a Specialty value that is set once in the constructor and read back through
 * the Specialty property. Only fields can carry it, at most once each.
 */
using System;
using Dralerex.Prescribe;
using Dralerex.Prescribe.Models.ServiceContracts;

namespace Dralerex.Prescribe.Models.Attributes
{
   [AttributeUsage(AttributeTargets.Field)]
   public sealed class SpecialtyAttribute : Attribute
   {
      private readonly Specialty _specialty;
      public SpecialtyAttribute(Specialty specialty)
      {
         _specialty = specialty;
      }
      
      public Specialty Specialty
      {
         get { return _specialty;}
      }
   }
}
