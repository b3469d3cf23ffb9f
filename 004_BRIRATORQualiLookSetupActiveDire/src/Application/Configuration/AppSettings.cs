using BRIRATOR.QualiLook.Application.Users;

namespace BRIRATOR.QualiLook.Application.Configuration
{
    /// <summary>
    /// The settings of the brirator/qualilook/appSettings section; the installer writes the four
    /// attributes, the integrator the authentication node.
    /// </summary>
    public class AppSettings
    {
        public string ConnectionString;
        public string IndexPath;
        public string TempPath;
        public string ThumbnailPath;
        public AuthenticationSettings Authentication = new AuthenticationSettings();
    }

    public class AuthenticationSettings
    {
        public AuthenticationType Type = AuthenticationType.Embedded;
    }
}
