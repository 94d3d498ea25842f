/*
 * Maps the program's entities onto a database through an Entity Framework DbContext. The static
 * constructor installs PELBETORDbInitializer before any instance is used. Each instance opens the
 * named connection string. OnModelCreating builds the model once, the first time the context is
 * used: it drops the pluralizing, cascade-delete and store-generated-key conventions, then
 * declares every key and relation by hand. GenericRepository wraps one set of an instance, and all
 * changes made through it stay pending in that instance until they are saved.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace PELBETOR.Data
{
    /// <summary>
    /// The program's database, found through the connection string named PELBETORDbEntities.
    /// Tables are named after the entities in the singular, keys are X_PK and foreign keys X_FK;
    /// nothing is deleted by cascade, the services remove child rows themselves.
    /// </summary>
    public class PELBETORDbEntities : DbContext
    {
        /// <summary>
        /// A static constructor runs once per process, before the first instance, so the
        /// initializer is registered before any query can touch the database.
        /// </summary>
        static PELBETORDbEntities()
        {
            Database.SetInitializer(new PELBETORDbInitializer());
        }

        /// <summary>
        /// With the "name=" form, Entity Framework requires this entry in the configuration file
        /// and throws if it is missing, instead of creating a database by convention.
        /// </summary>
        public PELBETORDbEntities()
            : base("name=PELBETORDbEntities")
        {
        }

        public virtual DbSet<Absence> Absence { get; set; }
        public virtual DbSet<AbsenceType> AbsenceType { get; set; }
        public virtual DbSet<AppLog> AppLog { get; set; }
        public virtual DbSet<AppParam> AppParam { get; set; }
        public virtual DbSet<AppUser> AppUser { get; set; }
        public virtual DbSet<AppUserPermission> AppUserPermission { get; set; }
        public virtual DbSet<Department> Department { get; set; }
        public virtual DbSet<Employee> Employee { get; set; }
        public virtual DbSet<EmployeeShiftSchedule> EmployeeShiftSchedule { get; set; }
        public virtual DbSet<Holiday> Holiday { get; set; }
        public virtual DbSet<Shift> Shift { get; set; }
        public virtual DbSet<ShiftSchedule> ShiftSchedule { get; set; }
        public virtual DbSet<ShiftScheduleDay> ShiftScheduleDay { get; set; }
        public virtual DbSet<Terminal> Terminal { get; set; }
        public virtual DbSet<TerminalLog> TerminalLog { get; set; }
        public virtual DbSet<TerminalWorkdayAbsenceType> TerminalWorkdayAbsenceType { get; set; }
        public virtual DbSet<WorkCode> WorkCode { get; set; }
        public virtual DbSet<Workday> Workday { get; set; }
        public virtual DbSet<WorkdayAbsence> WorkdayAbsence { get; set; }
        public virtual DbSet<WorkdayAbsenceType> WorkdayAbsenceType { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, the table for Holiday would be named Holidays.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Required relations cascade by default; with both conventions removed, deleting an
            // Employee that still has Workday rows fails in the database unless those rows are
            // removed first.
            modelBuilder.Conventions.Remove<OneToManyCascadeDeleteConvention>();
            modelBuilder.Conventions.Remove<ManyToManyCascadeDeleteConvention>();
            // Every key is a Guid that the services set themselves.
            modelBuilder.Conventions.Remove<StoreGeneratedIdentityKeyConvention>();
            // A date never set (a terminal never synced) stays 01.01.0001, which only datetime2
            // holds on SQL Server.
            if (Database.Connection is System.Data.SqlClient.SqlConnection)
            {
                // This applies to every DateTime property of every entity, such as Holiday.DATE
                // and CreatedDate, but only on SQL Server; other providers keep their default
                // type.
                modelBuilder.Properties<System.DateTime>().Configure(c => c.HasColumnType("datetime2"));
            }

            // None of the X_PK keys match the Id naming convention, so without these HasKey calls
            // building the model fails with entities that have no key.
            modelBuilder.Entity<Absence>().HasKey(e => e.Absence_PK);
            modelBuilder.Entity<Absence>().HasRequired(e => e.AbsenceType).WithMany(e => e.Absence).HasForeignKey(e => e.AbsenceType_FK);
            modelBuilder.Entity<Absence>().HasRequired(e => e.Employee).WithMany(e => e.Absence).HasForeignKey(e => e.Employee_FK);
            modelBuilder.Entity<AbsenceType>().HasKey(e => e.AbsenceType_PK);
            modelBuilder.Entity<AppLog>().HasKey(e => e.AppLog_PK);
            modelBuilder.Entity<AppParam>().HasKey(e => e.AppParam_PK);
            modelBuilder.Entity<AppUser>().HasKey(e => e.AppUser_PK);
            // AppUserDepartment is a join table with no entity class; its rows change only through
            // the Department and AppUser collections.
            modelBuilder.Entity<AppUser>().HasMany(e => e.Department).WithMany(e => e.AppUser)
                .Map(m => m.ToTable("AppUserDepartment").MapLeftKey("AppUser_FK").MapRightKey("Department_FK"));
            modelBuilder.Entity<AppUserPermission>().HasKey(e => e.AppUserPermission_PK);
            modelBuilder.Entity<AppUserPermission>().HasRequired(e => e.AppUser).WithMany(e => e.AppUserPermission).HasForeignKey(e => e.AppUser_FK);
            modelBuilder.Entity<Department>().HasKey(e => e.Department_PK);
            // A department refers to its parent through the optional Department_FK, exposed as
            // Department2; Department1 holds its children, and a top-level department has a null
            // key.
            modelBuilder.Entity<Department>().HasOptional(e => e.Department2).WithMany(e => e.Department1).HasForeignKey(e => e.Department_FK);
            modelBuilder.Entity<Employee>().HasKey(e => e.Employee_PK);
            modelBuilder.Entity<Employee>().HasRequired(e => e.Department).WithMany(e => e.Employee).HasForeignKey(e => e.Department_FK);
            // EmployeeTerminal links employees to terminals in the same way, through the Terminal
            // and Employee collections.
            modelBuilder.Entity<Employee>().HasMany(e => e.Terminal).WithMany(e => e.Employee)
                .Map(m => m.ToTable("EmployeeTerminal").MapLeftKey("Employee_FK").MapRightKey("Terminal_FK"));
            modelBuilder.Entity<EmployeeShiftSchedule>().HasKey(e => e.EmployeeShiftSchedule_PK);
            modelBuilder.Entity<EmployeeShiftSchedule>().HasRequired(e => e.Employee).WithMany(e => e.EmployeeShiftSchedule).HasForeignKey(e => e.Employee_FK);
            modelBuilder.Entity<EmployeeShiftSchedule>().HasRequired(e => e.ShiftSchedule).WithMany(e => e.EmployeeShiftSchedule).HasForeignKey(e => e.ShiftSchedule_FK);
            modelBuilder.Entity<Holiday>().HasKey(e => e.Holiday_PK);
            modelBuilder.Entity<Shift>().HasKey(e => e.Shift_PK);
            modelBuilder.Entity<ShiftSchedule>().HasKey(e => e.ShiftSchedule_PK);
            modelBuilder.Entity<ShiftScheduleDay>().HasKey(e => e.ShiftScheduleDay_PK);
            modelBuilder.Entity<ShiftScheduleDay>().HasRequired(e => e.ShiftSchedule).WithMany(e => e.ShiftScheduleDay).HasForeignKey(e => e.ShiftSchedule_FK);
            // A schedule day may have a shift, a work code, both or neither, since both keys are
            // optional.
            modelBuilder.Entity<ShiftScheduleDay>().HasOptional(e => e.Shift).WithMany(e => e.ShiftScheduleDay).HasForeignKey(e => e.Shift_FK);
            modelBuilder.Entity<ShiftScheduleDay>().HasOptional(e => e.WorkCode).WithMany(e => e.ShiftScheduleDay).HasForeignKey(e => e.WorkCode_FK);
            modelBuilder.Entity<Terminal>().HasKey(e => e.Terminal_PK);
            modelBuilder.Entity<TerminalLog>().HasKey(e => e.TerminalLog_PK);
            modelBuilder.Entity<TerminalLog>().HasRequired(e => e.Terminal).WithMany(e => e.TerminalLog).HasForeignKey(e => e.Terminal_FK);
            // The composite key allows one row per terminal and function key, so adding the same
            // FuncKey twice to one terminal fails on save. One workday absence type may still sit
            // behind several keys.
            modelBuilder.Entity<TerminalWorkdayAbsenceType>().HasKey(e => new { e.Terminal_FK, e.FuncKey });
            modelBuilder.Entity<TerminalWorkdayAbsenceType>().HasRequired(e => e.Terminal).WithMany(e => e.TerminalWorkdayAbsenceType).HasForeignKey(e => e.Terminal_FK);
            modelBuilder.Entity<TerminalWorkdayAbsenceType>().HasRequired(e => e.WorkdayAbsenceType).WithMany(e => e.TerminalWorkdayAbsenceType).HasForeignKey(e => e.WorkdayAbsenceType_FK);
            modelBuilder.Entity<WorkCode>().HasKey(e => e.WorkCode_PK);
            modelBuilder.Entity<Workday>().HasKey(e => e.Workday_PK);
            modelBuilder.Entity<Workday>().HasRequired(e => e.Employee).WithMany(e => e.Workday).HasForeignKey(e => e.Employee_FK);
            // A workday may have no shift, but it always needs a work code.
            modelBuilder.Entity<Workday>().HasOptional(e => e.Shift).WithMany(e => e.Workday).HasForeignKey(e => e.Shift_FK);
            modelBuilder.Entity<Workday>().HasRequired(e => e.WorkCode).WithMany(e => e.Workday).HasForeignKey(e => e.WorkCode_FK);
            modelBuilder.Entity<WorkdayAbsence>().HasKey(e => e.WorkdayAbsence_PK);
            modelBuilder.Entity<WorkdayAbsence>().HasRequired(e => e.Workday).WithMany(e => e.WorkdayAbsence).HasForeignKey(e => e.Workday_FK);
            modelBuilder.Entity<WorkdayAbsence>().HasRequired(e => e.WorkdayAbsenceType).WithMany(e => e.WorkdayAbsence).HasForeignKey(e => e.WorkdayAbsenceType_FK);
            modelBuilder.Entity<WorkdayAbsenceType>().HasKey(e => e.WorkdayAbsenceType_PK);
        }
    }
}
