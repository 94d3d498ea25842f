namespace PELBETOR.Data
{
    using System;
    
    /// <summary>
    /// A public holiday on the date in DATE.
    /// </summary>
    public class Holiday
    {
        public System.Guid Holiday_PK { get; set; }
        public System.DateTime DATE { get; set; }
        public string Name { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public System.DateTime ModifiedDate { get; set; }
    }
}
