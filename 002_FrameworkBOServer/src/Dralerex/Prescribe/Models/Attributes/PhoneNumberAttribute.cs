/*
 * Validates a ten-digit phone number with optional parentheses and separators, and an optional
 * extension of up to five digits.
 */
using System.ComponentModel.DataAnnotations;

namespace Dralerex.Prescribe.Models.Attributes
{
   public class PhoneNumberAttribute : RegularExpressionAttribute
   {
      public PhoneNumberAttribute() : base(@"^[\(]?([0-9]{3})[\)]?[ \-\.]?([0-9]{3})[ \-\.]*([0-9]{4})[ ]*(x?([0-9]{1,5}))?$") {}
   }
}
