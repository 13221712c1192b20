/*
 * Turns a received JSON string into a response object of the caller's chosen type, reporting
 * problems inside that object instead of throwing. Json.NET keeps reading past member-level errors
 * while their messages are collected. If any occur, the partly filled result is dropped and a new
 * instance with Success false and the joined messages is returned. A null string or an escaping
 * JsonException gets a shorter message of the same kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class CommonProcessorBase
    {
        /// <summary>
        /// The runtime type name, so a derived processor's messages carry its own class name.
        /// </summary>
        public string InstanceId => GetType().Name;

        public virtual T ConvertToDto<T>(string receivedJson)
            where T : PollBaseResponse, new()
        {
            try
            {
                var errors = new List<string>();
                var dto = JsonConvert.DeserializeObject<T>(receivedJson
                    , new JsonSerializerSettings
                    {
                        Error = (sender, error) =>
                        {
                            errors.Add(error.ErrorContext.Error.Message);
                            error.ErrorContext.Handled = true;
                        }
                    });

                if (!errors.Any())
                {
                    return dto;
                }

                var allErrors = string.Join("; ", errors);
                var type = typeof(T);
                var errorMessage =
                    $"{InstanceId} - Unable to deserialize received Json for Type {type.Name} {allErrors}";
                var errorMessageResponse = new T { Success = false, ErrorMessage = errorMessage };
                return errorMessageResponse;

            }
            catch (Exception ex) when (ex is ArgumentException || ex is JsonException)
            {
                var type = typeof(T);
                var errorMessage = $"{InstanceId} - Unable to deserialize received {type.Name}";
                var errorMessageResponse = new T { Success = false, ErrorMessage = errorMessage };
                return errorMessageResponse;
            }

        }
    }
}
