namespace PELBETOR.Data
{
    /// <summary>
    /// One database context: its repositories share it, and Save commits all their changes at
    /// once.
    /// </summary>
    public interface IUnitOfWork
    {
        GenericRepository<TEntity> GenericRepository<TEntity>() where TEntity : class;

        /// <summary>
        /// False when the changes could not be saved; they stay pending in the context.
        /// </summary>
        bool Save();

        /// <summary>
        /// Backs the database up into the file at path: 1 done, 0 path not valid, -1 data not
        /// exported.
        /// </summary>
        int Backup(string path);

        /// <summary>
        /// Restores the database from the backup file at path: 1 done, 0 path not valid, -1 data
        /// not imported, -2 the file is not a backup of this database.
        /// </summary>
        int Restore(string path);
    }
}
