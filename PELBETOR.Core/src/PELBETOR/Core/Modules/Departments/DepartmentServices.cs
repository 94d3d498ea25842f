using System;
using System.Collections.Generic;
using System.Linq;
using PELBETOR.Data;
using PELBETOR.Core.Modules._Shared;

namespace PELBETOR.Core.Modules.Departments
{
    /// <summary>
    /// Departments service.
    /// </summary>
    public class DepartmentServices : IDepartmentServices
    {
        /// <summary>
        /// Adds a new department.
        /// </summary>
        /// <param name="designation">Department designation.</param>
        /// <param name="name">Department name.</param>
        /// <returns>Added lookup item.</returns>
        public LookupItem AddDepartment(string designation, string name)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Runs before anything is built, so a duplicate designation leaves the database
            // unchanged.
            ThrowIfDepartmentAlreadyExists(unitOfWork, null, designation);

            Department dbModel = new Department();
            dbModel.Department_PK = Guid.NewGuid();
            // Trimmed values are stored, matching the trimmed comparison in
            // ThrowIfDepartmentAlreadyExists.
            dbModel.Designation = designation.Trim();
            dbModel.Name = name.Trim();
            dbModel.CreatedDate = DateTime.Now;
            dbModel.ModifiedDate = DateTime.Now;

            unitOfWork.GenericRepository<Department>().Insert(dbModel);
            unitOfWork.Save();

            return new LookupItem
            {
                Id = dbModel.Department_PK,
                Designation = dbModel.Designation,
                Name = dbModel.Name
            };
        }

        /// <summary>
        /// Updates existing department.
        /// </summary>
        /// <param name="departmentId">Department's table identifier (primary key).</param>
        /// <param name="designation">Department designation.</param>
        /// <param name="name">Department name.</param>
        /// <returns>Updated lookup item.</returns>
        public LookupItem UpdateDepartment(Guid departmentId, string designation, string name)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // The duplicate check runs before the lookup, so a clashing designation throws even
            // when departmentId matches no department.
            ThrowIfDepartmentAlreadyExists(unitOfWork, departmentId, designation);

            Department dbModel = unitOfWork.GenericRepository<Department>().FindById(departmentId);

            if (dbModel == null)
            {
                // Null tells the caller no department has this id; nothing is saved.
                return null;
            }

            dbModel.Designation = designation.Trim();
            dbModel.Name = name.Trim();
            dbModel.ModifiedDate = DateTime.Now;

            unitOfWork.GenericRepository<Department>().Update(dbModel);
            unitOfWork.Save();

            return new LookupItem
            {
                Id = dbModel.Department_PK,
                Designation = dbModel.Designation,
                Name = dbModel.Name
            };
        }

        /// <summary>
        /// Deletes department.
        /// </summary>
        /// <param name="departmentId">Department's table identifier (primary key).</param>
        public void DeleteDepartment(Guid departmentId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // FindById may return null for an unknown id; the result goes to Delete without a
            // check.
            Department dbModel = unitOfWork.GenericRepository<Department>().FindById(departmentId);

            unitOfWork.GenericRepository<Department>().Delete(dbModel);
            unitOfWork.Save();
        }

        /// <summary>
        /// Deletes department and updates related entities to point to another department.
        /// </summary>
        /// <param name="departmentId">Department's table identifier which will be deleted.</param>
        /// <param name="backupDepartmentId">Department's table identifier which will be used to update related entities.</param>
        public void DeleteDepartment(Guid departmentId, Guid backupDepartmentId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;
            Department dept = unitOfWork.GenericRepository<Department>().FindById(departmentId);
            Department backupDept =
                unitOfWork.GenericRepository<Department>().FindById(backupDepartmentId);

            // Only a department that exists is touched: an unknown id leaves the database
            // unchanged and nothing is deleted.
            if (dept != null)
            {
                // ToList copies the collection first, because reassigning an employee's department
                // can remove it from dept.Employee while the loop runs.
                foreach (Employee empl in dept.Employee.ToList())
                {
                    Employee emplDbModel
                        = unitOfWork.GenericRepository<Employee>().FindById(empl.Employee_PK);

                    // The new department is set on the entity taken from the department's own
                    // collection; a null backupDept clears the employee's department.
                    empl.Department = backupDept;

                    unitOfWork.GenericRepository<Employee>().Update(emplDbModel);
                }

                // Staff are moved before the delete so no employee still points at the removed row
                // when Save runs.
                unitOfWork.GenericRepository<Department>().Delete(dept);
                unitOfWork.Save();
            }
        }

        /// <summary>
        /// Gets all departments.
        /// </summary>
        /// <param name="firstDefault">
        /// If true, first item in list will be a default item with Id set to Guid.Empty.
        /// </param>
        /// <returns>All departments.</returns>
        public IEnumerable<LookupItem> GetAllDepartments(bool firstDefault = false)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            List<LookupItem> result = unitOfWork.GenericRepository<Department>().Get(
                    null,
                    null,
                    string.Empty)
                .Select(x => new LookupItem
                {
                    Id = x.Department_PK,
                    Designation = x.Designation,
                    Name = x.Name,
                    CreatedDate = x.CreatedDate,
                    ModifiedDate = x.ModifiedDate
                })
                .ToList();

            // The query has already run, but with no signed-in user an empty list is returned,
            // even when firstDefault is set.
            if (AppData.User == null)
            {
                return new List<LookupItem>();
            }

            if (AppData.User.UserType != UserType.Admin)
            {
                // Non-admins keep only the departments whose Id is in their own Departments list;
                // an entry listed twice there would appear twice in the result.
                result = result
                    .SelectMany(
                        x => AppData.User.Departments,
                        (x, d) => new { x, d })
                    .Where(c => c.d.Id == c.x.Id)
                    .Select(c => c.x)
                    .ToList();
            }

            if (firstDefault)
            {
                // Added after the filter so every user gets it; with an empty Designation it sorts
                // ahead of all others, so it comes out first.
                result.Add(new LookupItem { Id = Guid.Empty, Designation = "", Name = "- Svi odjeli -" });
            }

            // The result is ordered lazily, so the sort runs each time the caller enumerates it.
            return result.OrderBy(o => o.Designation);
        }

        /// <summary>
        /// Gets department.
        /// </summary>
        /// <param name="departmentId">Department's table identifier (primary key).</param>
        /// <returns>Department's details.</returns>
        public LookupItem GetDepartment(Guid departmentId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            Department dbModel = unitOfWork.GenericRepository<Department>().FindById(departmentId);

            return dbModel == null ? null : new LookupItem { Id = dbModel.Department_PK, Designation = dbModel.Designation, Name = dbModel.Name };
        }

        /// <summary>
        /// Gets department by designation.
        /// </summary>
        /// <param name="designation">Department designation.</param>
        /// <returns>Department's details.</returns>
        public LookupItem GetDepartmentByDesignation(string designation)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // The match ignores case and surrounding spaces in the argument, while the stored
            // value is only lower-cased; of several matches the first is returned.
            designation = designation.Trim().ToLower();
            Department dbModel = unitOfWork.GenericRepository<Department>().Get(q =>
                q.Designation.ToLower() == designation).FirstOrDefault();

            return dbModel == null ? null : new LookupItem { Id = dbModel.Department_PK, Designation = dbModel.Designation, Name = dbModel.Name };
        }

        /// <summary>
        /// Gets department by name.
        /// </summary>
        /// <param name="name">Department name.</param>
        /// <returns>Department's details.</returns>
        public LookupItem GetDepartmentByName(string name)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Same rule as designation lookup: case-insensitive, first match wins, null when none.
            name = name.Trim().ToLower();
            Department dbModel = unitOfWork.GenericRepository<Department>().Get(q =>
                q.Name.ToLower() == name).FirstOrDefault();

            return dbModel == null ? null : new LookupItem { Id = dbModel.Department_PK, Designation = dbModel.Designation, Name = dbModel.Name };
        }

        /// <summary>
        /// Throws an exception if department already exists.
        /// </summary>
        /// <param name="unitOfWork">Unit of work.</param>
        /// <param name="departmentId">Department's table identifier (primary key).</param>
        /// <param name="designation">Department designation.</param>
        private void ThrowIfDepartmentAlreadyExists(
            IUnitOfWork unitOfWork,
            Guid? departmentId,
            string designation)
        {
            // Both sides are lower-cased and trimmed, so " it " clashes with "IT"; when updating,
            // the department's own row is left out so keeping its designation does not throw.
            Department dbModel = unitOfWork.GenericRepository<Department>().Get(q =>
                    (departmentId == null || departmentId != q.Department_PK) &&
                    q.Designation.ToLower().Trim() == designation.ToLower().Trim())
                .FirstOrDefault();

            if (dbModel != null)
            {
                throw new Exception(ErrorMessages.DepartmentAlreadyExists);
            }
        }
    }
}
