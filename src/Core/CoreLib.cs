using System.IO;

namespace TORLATIX.Core
{
    /// <summary>
    /// TORLATIX's common helper methods
    /// </summary>
    public static class CoreLib
    {
        /// <summary>
        /// Deletes a file when there is one at the path
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        public static void DeleteFile(string filePath)
        {
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
    } // CoreLib
}
