/*
 * User account contract. UpdateUser takes an updatePassword flag next to the model, and LoginUser
 * returns only a bool for the name and password.
 */
using System.Collections.Generic;

namespace PELBETOR.Core.Modules.Users
{
    public interface IUserServices
    {
        UserModel AddUser(UserModel user);
        UserModel UpdateUser(UserModel user, bool updatePassword);

        void DeleteUser(System.Guid userId);

        UserModel GetUserByUsername(string userName);
        bool LoginUser(string userName, string password);
        IEnumerable<UserModel> GetUsers();
    }
}
