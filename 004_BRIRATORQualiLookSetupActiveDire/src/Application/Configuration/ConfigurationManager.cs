using System;
using System.Xml;

namespace BRIRATOR.QualiLook.Application.Configuration
{
    /// <summary>
    /// Writes settings back into the program's configuration file.
    /// </summary>
    public sealed class ConfigurationManager
    {
        private ConfigurationManager()
        {
        }

        /// <summary>
        /// Stores the authentication type in the settings section's authentication node; every
        /// other node and attribute of the file stays as it is.
        /// </summary>
        public static void StoreSettings(AppContext context)
        {
            string file = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
            XmlDocument document = new XmlDocument();
            document.PreserveWhitespace = true;
            document.Load(file);

            XmlNode section = document.SelectSingleNode("configuration/" + AppContext.SectionName);
            XmlElement authentication = (XmlElement)section.SelectSingleNode("authentication");
            if (authentication == null)
                authentication = (XmlElement)section.AppendChild(document.CreateElement("authentication"));
            authentication.SetAttribute("type", context.Settings.Authentication.Type.ToString());

            document.Save(file);
        }
    }
}
