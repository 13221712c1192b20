/*
 * Validates a positive whole number with no leading zero, so "7" and "120" pass while "0" and
 * "012" fail.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.Attributes
{
   public class PositiveIntegerAttribute : RegularExpressionAttribute
   {
      public PositiveIntegerAttribute() :base(@"^[1-9]\d*$") {}
   }
}
