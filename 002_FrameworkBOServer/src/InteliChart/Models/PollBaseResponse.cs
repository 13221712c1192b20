/*
 * Gives every poll response type a success flag and an error message. Only subclasses can create
 * it.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public abstract class PollBaseResponse
    {
        protected PollBaseResponse()
        {
        }

        public bool Success { get; set; }

        public string ErrorMessage { get; set; }
    }
}
