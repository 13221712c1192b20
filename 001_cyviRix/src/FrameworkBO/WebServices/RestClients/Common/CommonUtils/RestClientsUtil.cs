/*
 * Unwraps ErrorDto envelopes. When Error is set, one method throws a plain Exception that carries
 * ErrorText and the other runs an action supplied by the caller.
 */
using System;
using FrameworkBO.WebServices.RestClients.Common.CommonDtos;

namespace FrameworkBO.WebServices.RestClients.Common.CommonUtils
{
    public static class RestClientsUtil
    {
        public static T GetResponseOrThrowError<T>(this ErrorDto<T> errorDto)
        {
            if (errorDto.Error)
            {
                throw new Exception(errorDto.ErrorText);
            }
            return errorDto.Response;
        }

        /// <summary>
        /// The action runs only for its side effect, and Response is still returned afterwards;
        /// envelopes built from error text hold default(T) there.
        /// </summary>
        public static T GetResponseOrCallback<T>(this ErrorDto<T> errorDto, Action action)
        {
            if (errorDto.Error)
            {
                action();
            }
            return errorDto.Response;
        }
    }
}
