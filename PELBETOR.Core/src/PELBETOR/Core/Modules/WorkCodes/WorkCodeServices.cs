/*
 * Adds, renames, deletes and looks up work codes through a unit of work from UnitOfWorkFactory,
 * returning each one as a LookupItem built by GetWorkCodeModel. Add and Update share
 * ChangeWorkCode, which trims the texts and stamps ModifiedDate. DeleteWorkCode and the public
 * CanDeleteWorkCode both apply the private CanDeleteWorkCode rule. A delete that the rule refuses
 * does nothing and reports nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PELBETOR.Data;

namespace PELBETOR.Core.Modules.WorkCodes
{
    /// <summary>
    /// Keeps the work codes; the seeded system code cannot be deleted, nor a code still used by a
    /// shift schedule day or a workday.
    /// </summary>
    public class WorkCodeServices : IWorkCodeServices
    {
        public LookupItem AddWorkCode(string designation, string name)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            WorkCode workCode = new WorkCode();
            workCode.WorkCode_PK = Guid.NewGuid();
            // A code added here has an empty Code; only its designation and name come from the
            // caller.
            workCode.Code = "";
            workCode.CreatedDate = DateTime.Now;
            this.ChangeWorkCode(workCode, designation, name);

            unitOfWork.GenericRepository<WorkCode>().Insert(workCode);
            unitOfWork.Save();

            return this.GetWorkCodeModel(workCode);
        }

        public LookupItem UpdateWorkCode(Guid workCodeId, string designation, string name)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            WorkCode workCode = unitOfWork.GenericRepository<WorkCode>().FindById(workCodeId);

            // An unknown id gives null and changes nothing.
            if (workCode == null)
            {
                return null;
            }

            this.ChangeWorkCode(workCode, designation, name);
            unitOfWork.GenericRepository<WorkCode>().Update(workCode);
            unitOfWork.Save();

            return this.GetWorkCodeModel(workCode);
        }

        public void DeleteWorkCode(Guid workCodeId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            WorkCode workCode = unitOfWork.GenericRepository<WorkCode>().FindById(workCodeId);

            // A null work code also fails the check, so an unknown id is ignored the same way as a
            // protected code.
            if (!this.CanDeleteWorkCode(workCode))
            {
                return;
            }

            unitOfWork.GenericRepository<WorkCode>().Delete(workCode);
            unitOfWork.Save();
        }

        public bool CanDeleteWorkCode(Guid workCodeId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Gives the same answer that DeleteWorkCode acts on, without deleting anything.
            return this.CanDeleteWorkCode(unitOfWork.GenericRepository<WorkCode>().FindById(workCodeId));
        }

        public LookupItem GetWorkCode(Guid workCodeId)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            WorkCode workCode = unitOfWork.GenericRepository<WorkCode>().FindById(workCodeId);

            return workCode == null ? null : this.GetWorkCodeModel(workCode);
        }

        public IEnumerable<LookupItem> GetAllWorkCodes()
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Every row is returned, sorted by designation after conversion.
            return unitOfWork.GenericRepository<WorkCode>().Get().Select(x => this.GetWorkCodeModel(x)).OrderBy(o => o.Designation);
        }

        /// <summary>
        /// Matches the name ignoring case and surrounding spaces.
        /// </summary>
        public LookupItem GetWorkCodeByName(string name)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // Only the first match is returned when several codes share a name.
            WorkCode workCode = unitOfWork.GenericRepository<WorkCode>().Get(q => q.Name.ToLower() == name.Trim().ToLower()).FirstOrDefault();

            return workCode == null ? null : this.GetWorkCodeModel(workCode);
        }

        /// <summary>
        /// Matches the designation ignoring case and surrounding spaces.
        /// </summary>
        public LookupItem GetWorkCodeByDesignation(string designation)
        {
            IUnitOfWork unitOfWork = UnitOfWorkFactory.UnitOfWork;

            // As with the name lookup, only the first match of the designation is returned.
            WorkCode workCode = unitOfWork.GenericRepository<WorkCode>().Get(q => q.Designation.ToLower() == designation.Trim().ToLower()).FirstOrDefault();

            return workCode == null ? null : this.GetWorkCodeModel(workCode);
        }

        private bool CanDeleteWorkCode(WorkCode workCode)
        {
            // A code can be deleted only when it exists, is not the system code, and no shift
            // schedule day or workday refers to it.
            return workCode != null && !workCode.IsSystemType && workCode.ShiftScheduleDay.Count == 0 && workCode.Workday.Count == 0;
        }

        private LookupItem GetWorkCodeModel(WorkCode workCode)
        {
            return new LookupItem
            {
                Id = workCode.WorkCode_PK,
                Code = workCode.Code,
                Designation = workCode.Designation,
                Name = workCode.Name,
                IsSystemType = workCode.IsSystemType,
                CreatedDate = workCode.CreatedDate,
                ModifiedDate = workCode.ModifiedDate
            };
        }

        private void ChangeWorkCode(WorkCode workCode, string designation, string name)
        {
            // A null designation or name throws from Trim before anything is saved.
            workCode.Designation = designation.Trim();
            workCode.Name = name.Trim();
            workCode.ModifiedDate = DateTime.Now;
        }
    }
}
