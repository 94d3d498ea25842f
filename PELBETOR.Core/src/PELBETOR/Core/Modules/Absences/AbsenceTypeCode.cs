namespace PELBETOR.Core.Modules.Absences
{
    /// <summary>
    /// Type code ("shortname") for each absence type.
    /// </summary>
    public sealed class AbsenceTypeCode
    {
        /// <summary>Godišnji odmor (vacation).</summary>
        public static readonly string Vacation = "vacation";

        /// <summary>Osobni/vjerski blagdani (personal_holiday).</summary>
        public static readonly string PersonalHoliday = "personal_holiday";

        /// <summary>Bolovanje (sick_leave).</summary>
        public static readonly string SickLeave = "sick_leave";

        /// <summary>Porodiljna (maturity_leave).</summary>
        public static readonly string MaternityLeave = "maturity_leave";

        /// <summary>Plaćena odsutnost (paid_leave).</summary>
        public static readonly string PaidLeave = "paid_leave";

        /// <summary>Neplaćena odsutnost (unpaid_leave).</summary>
        public static readonly string UnpaidAbsence = "unpaid_leave";

        /// <summary>Lockout (lockout).</summary>
        public static readonly string Lockout = "lockout";

        /// <summary>Absence with guilt (absence_with_guilt).</summary>
        public static readonly string AbsenceWithGuilt = "absence_with_guilt";

        /// <summary>Absence without guilt (absence_without_guilt).</summary>
        public static readonly string AbsenceWithoutGuilt = "absence_without_guilt";

        /// <summary>Štrajk (strike).</summary>
        public static readonly string Strike = "strike";

        /// <summary>Code of the break workday absence type (WorkdayAbsenceType.Code 2).</summary>
        public const int Out = 2;

        /// <summary>Code of the private out workday absence type (WorkdayAbsenceType.Code 4).</summary>
        public const int OutPrivate = 4;
    }
}
