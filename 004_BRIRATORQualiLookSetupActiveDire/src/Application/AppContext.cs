using System;
using BRIRATOR.QualiLook.Application.Configuration;

namespace BRIRATOR.QualiLook.Application
{
    /// <summary>
    /// The application's state: the settings read from the program's configuration file.
    /// </summary>
    public class AppContext
    {
        /// <summary>
        /// The configuration section that holds the settings.
        /// </summary>
        public const string SectionName = "brirator/qualilook/appSettings";

        private AppSettings settings;

        public AppSettings Settings
        {
            get { return settings; }
        }

        /// <summary>
        /// Creates a context with the settings read from the configuration file.
        /// </summary>
        public static AppContext InitializeNew()
        {
            AppContext context = new AppContext();
            context.settings = (AppSettings)System.Configuration.ConfigurationManager.GetSection(SectionName);
            return context;
        }
    }
}
