/*
 * Entity for one log entry: the user name, an action code, the message text and its creation time.
 */
namespace PELBETOR.Data
{
    using System;
    
    public class AppLog
    {
        public System.Guid AppLog_PK { get; set; }
        public string Username { get; set; }
        public string ActionCode { get; set; }
        public string MESSAGE { get; set; }
        public System.DateTime CreatedDate { get; set; }
    }
}
