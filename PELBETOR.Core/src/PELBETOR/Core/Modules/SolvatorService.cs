/*
 * Supplies fixed values for calls to a remote licence service: a base URL, two constant arguments
 * and one time-dependent argument.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public sealed class SolvatorService
    {
        public static readonly string URL = "https://licence.example/api/v1/";

        public static readonly string Arg1 = "API_USER_PLACEHOLDER";
        public static readonly string Arg2 = "localhost";
        public static string GetArg0()
        {
            // "ddmm" appends the day of the month and the minute of the hour, two digits each. At
            // 14:07 on the 5th it adds "0507", so the value changes every minute.
            var arg0 = "API_KEY_PLACEHOLDER" + DateTime.Now.ToString("ddmm");
            return arg0;
        }
    }
}
