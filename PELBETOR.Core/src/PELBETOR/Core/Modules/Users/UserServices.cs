/*
 * Adds, edits, deactivates, finds and signs in program users, taking a unit of work from
 * UnitOfWorkFactory in each method that touches data. AddUser and UpdateUser both go through
 * SetPassword and ChangeUser before a single Save. Users handed back are built from an AppUser by
 * GetUserModel. FindUser is the shared lookup by name: sign-in uses it with activeOnly, and the
 * name check uses it without.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using PELBETOR.Data;

namespace PELBETOR.Core.Modules.Users
{
    /// <summary>
    /// Keeps the users of the program. A password is stored only as a salted hash; a deleted user
    /// is deactivated, so its name stays taken and its log entries keep their author.
    /// </summary>
    public class UserServices : IUserServices
    {
        public UserModel AddUser(UserModel user)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            AppUser appUser = new AppUser();
            appUser.AppUser_PK = Guid.NewGuid();
            appUser.Username = user.UserName.Trim();
            appUser.UserType = (int)user.UserType;
            appUser.CreatedDate = DateTime.Now;
            // The salt and hash are set before ChangeUser adds the permissions and departments,
            // and nothing is stored until Save. A null UserName or FullName throws from Trim.
            this.SetPassword(appUser, user.Password);
            this.ChangeUser(unitOfWork, appUser, user);

            unitOfWork.GenericRepository<AppUser>().Insert(appUser);
            unitOfWork.Save();

            return this.GetUserModel(appUser);
        }

        public UserModel UpdateUser(UserModel user, bool updatePassword)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            AppUser appUser = unitOfWork.GenericRepository<AppUser>().FindById(user.Id);

            if (appUser == null)
            {
                return null;
            }

            // Without updatePassword the stored hash and salt stay as they are. With it, a new
            // salt is drawn, so the hash changes even when the password is the same.
            if (updatePassword)
            {
                this.SetPassword(appUser, user.Password);
            }

            // The list is copied first so the loop does not walk the collection that the deletes
            // change. ChangeUser then inserts the model's permissions, and one Save commits both
            // steps.
            foreach (AppUserPermission permission in appUser.AppUserPermission.ToList())
            {
                unitOfWork.GenericRepository<AppUserPermission>().Delete(permission);
            }

            this.ChangeUser(unitOfWork, appUser, user);
            unitOfWork.Save();

            return this.GetUserModel(appUser);
        }

        public void DeleteUser(Guid userId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            AppUser appUser = unitOfWork.GenericRepository<AppUser>().FindById(userId);

            if (appUser == null)
            {
                return;
            }

            // Only the date is set and the row stays; FindUser with activeOnly and GetUsers skip
            // the user from now on.
            appUser.DeactivatedDate = DateTime.Now;
            unitOfWork.GenericRepository<AppUser>().Update(appUser);
            unitOfWork.Save();
        }

        /// <summary>
        /// Finds deactivated users too, so their names are not given out again.
        /// </summary>
        public UserModel GetUserByUsername(string userName)
        {
            AppUser appUser = this.FindUser(userName, false);

            return appUser == null ? null : this.GetUserModel(appUser);
        }

        /// <summary>
        /// Signs an active user in: on success the user becomes AppData.User. Every attempt is
        /// logged.
        /// </summary>
        public bool LoginUser(string userName, string password)
        {
            // Deactivated users are not found here, so they fail the same way as an unknown name;
            // the two kinds of failure are logged with different codes.
            AppUser appUser = this.FindUser(userName, true);

            if (appUser == null)
            {
                SolvatorLogger.LogAction(LogActionCode.LogInUserFailed, userName);
                return false;
            }

            // The given password is hashed again with the stored salt; equal Base64 text means the
            // same password.
            if (appUser.Password != GetPasswordHash(password, appUser.PasswordSalt))
            {
                SolvatorLogger.LogAction(LogActionCode.LogInPassFailed, userName);
                return false;
            }

            AppData.User = this.GetUserModel(appUser);
            SolvatorLogger.LogAction(LogActionCode.LogInSuccess, userName);
            return true;
        }

        public IEnumerable<UserModel> GetUsers()
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            return unitOfWork.GenericRepository<AppUser>().Get(q => q.DeactivatedDate == null).Select(x => this.GetUserModel(x)).OrderBy(o => o.UserName).ToList();
        }

        private AppUser FindUser(string userName, bool activeOnly)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            // The input is trimmed and lower-cased and the stored name is lower-cased, so ' Admin
            // ' and 'admin' match.
            userName = userName?.Trim().ToLower();

            return unitOfWork.GenericRepository<AppUser>().Get(q => q.Username.ToLower() == userName && (!activeOnly || q.DeactivatedDate == null)).FirstOrDefault();
        }

        /// <summary>
        /// Permissions and departments are replaced by the model's.
        /// </summary>
        private void ChangeUser(IUnitOfWork unitOfWork, AppUser appUser, UserModel user)
        {
            appUser.FullName = user.FullName.Trim();
            appUser.ModifiedDate = DateTime.Now;

            foreach (string code in user.Permissions ?? Enumerable.Empty<string>())
            {
                unitOfWork.GenericRepository<AppUserPermission>().Insert(new AppUserPermission
                {
                    AppUserPermission_PK = Guid.NewGuid(),
                    AppUser = appUser,
                    Code = code
                });
            }

            // Departments are cleared and then re-added; ids the repository does not find are
            // skipped without an error.
            appUser.Department.Clear();
            foreach (LookupItem item in user.Departments ?? Enumerable.Empty<LookupItem>())
            {
                Department department = unitOfWork.GenericRepository<Department>().FindById(item.Id);
                if (department != null)
                {
                    appUser.Department.Add(department);
                }
            }
        }

        private void SetPassword(AppUser appUser, string password)
        {
            // Draws 16 random bytes from the cryptographic generator and stores them as 24 Base64
            // characters.
            byte[] salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            appUser.PasswordSalt = Convert.ToBase64String(salt);
            appUser.Password = GetPasswordHash(password, appUser.PasswordSalt);
        }

        private static string GetPasswordHash(string password, string salt)
        {
            // PBKDF2 over 10,000 iterations gives 32 bytes, stored as 44 Base64 characters; a null
            // password is hashed as an empty one. Changing the iteration count or the length would
            // make every stored hash fail to match.
            using (var hash = new Rfc2898DeriveBytes(password ?? "", Convert.FromBase64String(salt), 10000))
            {
                return Convert.ToBase64String(hash.GetBytes(32));
            }
        }

        private UserModel GetUserModel(AppUser appUser)
        {
            return new UserModel
            {
                Id = appUser.AppUser_PK,
                UserName = appUser.Username,
                FullName = appUser.FullName,
                UserType = (UserType)appUser.UserType,
                Permissions = appUser.AppUserPermission.Select(x => x.Code).ToList(),
                Departments = appUser.Department.Select(x => new LookupItem { Id = x.Department_PK, Designation = x.Designation, Name = x.Name }).ToList(),
                CreatedDate = appUser.CreatedDate,
                ModifiedDate = appUser.ModifiedDate
            };
        }
    }
}
