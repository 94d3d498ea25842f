/*
 * A generic id, code and name item used for references and selections. Identity is its Id alone:
 * two items with the same Id are equal and hash alike even if their names differ, so items loaded
 * separately still match in lists and sets.
 */
using System;

namespace PELBETOR.Core.Modules
{
    public class LookupItem
    {
        public Guid Id { get; set; }
        public string Code { get; set; }
        public string Designation { get; set; }
        public string Name { get; set; }

        public bool IsChecked { get; set; }
        public bool IsSystemType { get; set; }
        public bool IsWorkTimePart { get; set; }

        public DateTime ActivationDate { get; set; }
        public DateTime CreatedDate { get; set; }
        public DateTime ModifiedDate { get; set; }
        public string FullName
        {
            get
            {
                // With no Designation, only Name is shown. For example, Designation "A1" and Name
                // "Morning" give "A1 - Morning".
                return string.IsNullOrEmpty(Designation) ? Name : Designation + " - " + Name;
            }
        }
        public override bool Equals(object obj)
        {
            // Any object that passes the is check is compared by Id, including instances of
            // derived types.
            if (obj == null || !(obj is LookupItem))
                return false;
            else
                return ((LookupItem)obj).Id == Id;
        }
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        public override string ToString()
        {
            return FullName;
        }
    }
}
