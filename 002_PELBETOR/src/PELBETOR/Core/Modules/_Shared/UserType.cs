namespace PELBETOR.Core.Modules._Shared
{
    /// <summary>
    /// The user types for code that names them through _Shared.
    /// </summary>
    public static class UserType
    {
        public const Modules.UserType Admin = Modules.UserType.Admin;
    }
}
