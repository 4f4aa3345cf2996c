using System.Configuration;

namespace TORLATIX.Core
{
    /// <summary>
    /// Looks up message texts in the application's configuration
    /// </summary>
    public static class Translation
    {
        /// <summary>
        /// Returns the text held in appSettings under "className.key"
        /// </summary>
        /// <param name="className">Full name of the calling class</param>
        /// <param name="key">Name of the message</param>
        /// <param name="defaultText">Text returned when the configuration holds none</param>
        /// <returns>The configured text, else defaultText</returns>
        public static string Msg(string className, string key, string defaultText)
        {
            string text = ConfigurationManager.AppSettings[className + "." + key];
            return text ?? defaultText;
        }
    } // Translation
}
