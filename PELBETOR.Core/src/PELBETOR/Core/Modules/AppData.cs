/*
 * Holds process-wide state in static members: the signed-in user, a CPU id and a flag. Setting a
 * non-null User raises UserLogged.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public static class AppData
    {
        private static UserModel user;
        public static event EventHandler UserLogged;
        public static UserModel User
        {
            get
            {
                return user;
            }
            set
            {
                user = value;
                // Setting User to null raises nothing. Each non-null assignment raises the event
                // with a null sender and null args, even when the same user is assigned again.
                if(value != null)
                    UserLogged?.Invoke(null, null);
            }
        }
        public static string CpuId { get; set; }
        public static bool IncludePersonId { get; set; }
    }
}
