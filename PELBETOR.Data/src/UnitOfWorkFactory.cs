namespace PELBETOR.Data
{
    /// <summary>
    /// Every read of UnitOfWork starts a new unit of work with its own context, so each service
    /// call sees the database as it is now.
    /// </summary>
    public static class UnitOfWorkFactory
    {
        public static IUnitOfWork UnitOfWork
        {
            get
            {
                return new UnitOfWork();
            }
        }
    }
}
