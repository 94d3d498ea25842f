/*
 * Shared column format string "@" and user roles Admin 1 and User 2.
 */
namespace PELBETOR.Core.Modules
{
    public static class GridColumnFormat
    {
        public const string StringFormat = "@";
    }

    public enum UserType
    {
        Admin = 1,
        User = 2
    }
}
