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

        /// <summary>Plaćena odsutnost (paid_absence).</summary>
        public static readonly string PaidLeave = "paid_absence";

        /// <summary>Neplaćena odsutnost (unpaid_absence).</summary>
        public static readonly string UnpaidAbsence = "unpaid_absence";

        /// <summary>Lockout (lockout).</summary>
        public static readonly string Lockout = "lockout";

        /// <summary>Absence with guilt (absence_with_guilt).</summary>
        public static readonly string AbsenceWithGuilt = "absence_with_guilt";

        /// <summary>Absence without guilt (absence_without_guilt).</summary>
        public static readonly string AbsenceWithoutGuilt = "absence_without_guilt";

        /// <summary>Štrajk (strike).</summary>
        public static readonly string Strike = "strike";
    }
}
