/*
 * Tests user sign-in and the action log against the database that DatabaseTest sets up. A
 * successful LoginUser fills AppData.User, which the first test reads after each sign-in. The
 * other tests read the log through GetActionsByQuery, which lists entries newest first.
 */
using System;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Core.Modules.Absences;
using PELBETOR.Core.Modules.Departments;
using PELBETOR.Core.Modules.Users;
using PELBETOR.Data;
using Xunit;

namespace PELBETOR.Tests
{
    public class UserAndLogTests : DatabaseTest
    {
        [Fact]
        public void UsersSignInWithTheirPasswordOnly()
        {
            var services = new UserServices();
            var department = new DepartmentServices().GetAllDepartments().Single();
            var user = services.AddUser(new UserModel { UserName = "ana", FullName = "Ana Babić", Password = "tajna1", Permissions = new[] { PermissionTypeCode.Records }, Departments = new[] { department } });

            Assert.False(services.LoginUser("ana", "tajna2"));
            // The upper-case name still signs in, so the user name matches regardless of case
            // while the password must match exactly.
            Assert.True(services.LoginUser("ANA", "tajna1"));
            Assert.Equal("ana", AppData.User.UserName);
            Assert.Equal(department.Id, AppData.User.Departments.Single().Id);
            Assert.Equal(new[] { PermissionTypeCode.Records }, AppData.User.Permissions);

            user.Permissions = new[] { PermissionTypeCode.Administration };
            user.Password = "nova12";
            // With false the stored password is kept and the old one still works; only the call
            // with true below applies the new password.
            services.UpdateUser(user, false);
            Assert.True(services.LoginUser("ana", "tajna1"));
            services.UpdateUser(user, true);
            Assert.True(services.LoginUser("ana", "nova12"));
            Assert.Equal(new[] { PermissionTypeCode.Administration }, AppData.User.Permissions);

            // A deleted user drops out of GetUsers and can no longer sign in, yet
            // GetUserByUsername still finds the record.
            services.DeleteUser(user.Id);
            Assert.Empty(services.GetUsers());
            Assert.False(services.LoginUser("ana", "nova12"));
            Assert.NotNull(services.GetUserByUsername("ana"));
        }

        [Fact]
        public void ActionsAreLoggedAndListed()
        {
            var vacation = new AbsenceServices().GetActiveAbsenceTypes().First();
            var employee = AddEmployee("1001", "Ana");
            new AbsenceServices().AddAbsence(new AbsenceBindingModel { EmployeeId = employee.Employee_PK, AbsenceTypeId = vacation.Id, StartDate = DateTime.Today, EndDate = DateTime.Today });
            // A failed sign-in with an unknown name is logged as an action too, after the absence
            // entry.
            new UserServices().LoginUser("nepoznat", "x");

            var actions = SolvatorLogger.GetActionsByQuery(DateTime.Today, DateTime.Today.AddDays(1), null, null).ToList();
            // The failed sign-in happened last but is listed first, so the query returns the
            // newest entries first.
            Assert.Equal(new[] { "Prijava na sistem - pogrešno korisničko ime", "Odsustvo - dodavanje" }, actions.Select(q => q.ActionName));
            Assert.Equal("Administrator", actions.Last().User);
            Assert.Single(SolvatorLogger.GetActionsByQuery(DateTime.Today, DateTime.Today.AddDays(1), null, LogActionCode.AbsenceAdd));
        }

        [Fact]
        public void ActionListShowsTheNewestOfMoreThan5000Actions()
        {
            // Ten batches of 500 rows, each saved on its own unit of work, put 5000 rows in the
            // range before one more action is logged, making 5001.
            for (var batch = 0; batch < 10; batch++)
            {
                var uow = UnitOfWork;
                for (var i = 0; i < 500; i++)
                {
                    uow.GenericRepository<AppLog>().Insert(new AppLog { AppLog_PK = Guid.NewGuid(), Username = "ana", ActionCode = LogActionCode.LogInSuccess, MESSAGE = "ana", CreatedDate = DateTime.Today });
                }
                Assert.True(uow.Save());
            }
            SolvatorLogger.LogAction(LogActionCode.ReportExport, "Izvještaj");

            var actions = SolvatorLogger.GetActionsByQuery(DateTime.Today, DateTime.Today.AddDays(1), null, null).ToList();
            // Only 5000 rows come back and the export logged last is first, so the cap leaves out
            // an older row.
            Assert.Equal(5000, actions.Count);
            Assert.Equal("Izvještaj", actions.First().Message);
        }
    }
}
