/*
 * Holds one parameter as a Guid Id and its string Value.
 */
using System;

namespace AppService.Core.Models.AddIn
{
    public class DynamicLaunchParameter
    {
        public Guid Id { get; set; }
        public string Value { get; set; }
    }
}
