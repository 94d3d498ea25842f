using System;
using System.Linq;
using PELBETOR.Core.Modules;
using PELBETOR.Data;

namespace PELBETOR.Tests
{
    /// <summary>
    /// Each test starts on a new database, created and seeded by the program's own initializer,
    /// with the administrator signed in as MainWindow does it.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected DatabaseTest()
        {
            using (var context = new PELBETORDbEntities())
            {
                context.Database.Delete();
                context.Database.Initialize(true);
            }
            AppData.User = new UserModel { UserName = "Administrator", UserType = UserType.Admin };
        }

        protected static IUnitOfWork UnitOfWork => UnitOfWorkFactory.UnitOfWork;

        /// <summary>
        /// Employees go in through the repository: without a licence the program adds none.
        /// </summary>
        protected static Employee AddEmployee(string terminalId, string firstName, string cardNumber = null)
        {
            var uow = UnitOfWork;
            var employee = new Employee
            {
                Employee_PK = Guid.NewGuid(),
                Department_FK = uow.GenericRepository<Department>().Get().First().Department_PK,
                EmployeeCompanyId = "E" + terminalId,
                EmployeeTerminalId = terminalId,
                FirstName = firstName,
                LastName = "Test",
                CardNumber = cardNumber,
                CreatedDate = DateTime.Now.AddYears(-1),
                ModifiedDate = DateTime.Now
            };
            uow.GenericRepository<Employee>().Insert(employee);
            uow.Save();
            return employee;
        }
    }
}
