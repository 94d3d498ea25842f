/*
 * Entity for one setting identified by Code, whose value is kept in the bit, decimal or string
 * column.
 */
namespace PELBETOR.Data
{
    using System;
    
    public class AppParam
    {
        public System.Guid AppParam_PK { get; set; }
        public string Code { get; set; }
        public bool BitValue { get; set; }
        public decimal DecimalValue { get; set; }
        public string StringValue { get; set; }
    }
}
