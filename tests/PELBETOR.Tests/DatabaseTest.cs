using System;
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
    }
}
