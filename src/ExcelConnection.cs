using System;

namespace TORLATIX.Office
{
    /// <summary>
    /// TORLATIX's Excel Connection class - Contains direct methods for working with excel spreadsheets
    /// </summary>
    public class ExcelConnection : IDisposable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ExcelConnection()
        {
        }

        /// <summary>
        /// Excel connection Dispose Method - Disposes the object from memory
        /// </summary>
        public void Dispose()
        {
        }

        /// <summary>
        /// Hides object.GetType with a non-virtual method; through an object reference the runtime
        /// type is still returned.
        /// </summary>
        public Type GetType()
        {
            return typeof(ExcelConnection);
        }
    } // ExcelConnection
}
