/*
 * Gives callers one database context for a unit of work, with typed repositories built on it and a
 * Save that commits their pending changes together. Backup and Restore write or read the whole
 * database as a file; each checks the path first and reports its outcome as an integer code
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;

namespace PELBETOR.Data
{
    public class UnitOfWork : IUnitOfWork
    {
        private readonly PELBETORDbEntities context = new PELBETORDbEntities();
        /// <summary>
        /// One repository per entity type, created on first request and then reused; all share the
        /// same context, so one Save commits changes made through any of them.
        /// </summary>
        private readonly Dictionary<Type, object> repositories = new Dictionary<Type, object>();

        public GenericRepository<TEntity> GenericRepository<TEntity>() where TEntity : class
        {
            if (!repositories.TryGetValue(typeof(TEntity), out var repository))
            {
                repository = new GenericRepository<TEntity>(context);
                repositories.Add(typeof(TEntity), repository);
            }
            return (GenericRepository<TEntity>)repository;
        }

        public bool Save()
        {
            try
            {
                // Any failure in SaveChanges is reported as false, and the exception is not passed
                // on.
                context.SaveChanges();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public int Backup(string path)
        {
            if (!IsValidPath(path))
            {
                return 0;
            }
            try
            {
                // Runs outside a transaction because SQL Server does not allow BACKUP inside one;
                // WITH INIT overwrites any backup sets already in the file.
                context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction,
                    "DECLARE @database sysname = DB_NAME(); BACKUP DATABASE @database TO DISK = @p0 WITH INIT", path);
                // Codes: 0 for a bad path, 1 when the file exists afterwards, and -1 otherwise or
                // on error.
                return File.Exists(path) ? 1 : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public int Restore(string path)
        {
            if (!IsValidPath(path) || !File.Exists(path))
            {
                return 0;
            }
            try
            {
                // A file whose header names another database, or that has no header row, is
                // refused with -2 before anything is changed.
                var header = context.Database.SqlQuery<BackupHeader>("RESTORE HEADERONLY FROM DISK = @p0", path).FirstOrDefault();
                var database = context.Database.SqlQuery<string>("SELECT DB_NAME()").First();
                if (header == null || header.DatabaseName != database)
                {
                    return -2;
                }
                // Single-user mode with rollback drops other sessions so the restore can replace
                // the database; if the restore fails, the catch block sets multi-user mode again
                // and rethrows, which ends in the -1 branch.
                context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, @"
                    DECLARE @database sysname = DB_NAME();
                    ALTER DATABASE CURRENT SET SINGLE_USER WITH ROLLBACK IMMEDIATE;
                    USE master;
                    BEGIN TRY
                        RESTORE DATABASE @database FROM DISK = @p0 WITH REPLACE;
                    END TRY
                    BEGIN CATCH
                        EXEC('ALTER DATABASE ' + QUOTENAME(@database) + ' SET MULTI_USER');
                        THROW;
                    END CATCH", path);
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
            finally
            {
                // Runs on every outcome, so later connections are opened anew rather than taken
                // from pools made before the restore.
                System.Data.SqlClient.SqlConnection.ClearAllPools();
            }
        }

        private class BackupHeader
        {
            public string DatabaseName { get; set; }
        }

        private static bool IsValidPath(string path)
        {
            try
            {
                // A file in a folder that does not exist fails here, and a path with characters
                // that Path rejects raises ArgumentException, which also gives false.
                return !string.IsNullOrWhiteSpace(path) && Path.IsPathRooted(path) && Directory.Exists(Path.GetDirectoryName(path));
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
