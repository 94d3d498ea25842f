using System;

namespace TerminalDevice.Interface.Exceptions
{
    /// <summary>
    /// Neither constructor passes a message to Exception, so Message holds only the framework
    /// default; the codes are the useful detail.
    /// </summary>
    public class TerminalException : Exception
    {
        public string ErrorCode { get; set; }

        public string OperationCode { get; set; }

        public string Description { get; set; }

        /// <param name="errorCode">
        ///     Terminal device error code or SDK error code
        /// </param>
        /// <param name="operationCode">
        ///     Terminal operation code: <see cref="Constants.TerminalOperationCode" />
        /// </param>
        public TerminalException(string operationCode, string errorCode)
        {
            // The codes are stored in the order given, and the parameter order differs from these
            // doc comments: the operation code comes first and the error code second.
            ErrorCode = errorCode;
            OperationCode = operationCode;
        }

        /// <param name="errorCode">
        ///     Terminal device error code or SDK error code
        /// </param>
        /// <param name="operationCode">
        ///     Terminal operation code: <see cref="Constants.TerminalOperationCode" />
        /// </param>
        /// <param name="description">
        ///     Optional description
        /// </param>
        public TerminalException(string operationCode, string errorCode, string description)
        {
            // Description stays null when the two-argument constructor is used.
            ErrorCode = errorCode;
            OperationCode = operationCode;
            Description = description;
        }
    }
}
