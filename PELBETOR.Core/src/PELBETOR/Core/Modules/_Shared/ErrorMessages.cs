namespace PELBETOR.Core.Modules._Shared
{
    /// <summary>
    /// Texts of the exceptions the services throw when a rule is broken; the dialogs show them as
    /// they are.
    /// </summary>
    public static class ErrorMessages
    {
        public const string AbsenceAlreadyExists = "Zaposlenik već ima odsustvo u odabranom periodu.";
        public const string DepartmentAlreadyExists = "Odjel s ovom oznakom već postoji.";
        public const string HolidayAlreadyExists = "Na ovaj datum je već unesen praznik.";
    }
}
