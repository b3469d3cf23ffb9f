/*
 * Console entry point that stores the authentication type from one true/false argument: Active
 * Directory for true, embedded for false.
 */
using System;
using BRIRATOR.Utilities.Text;
using AppContext = BRIRATOR.QualiLook.Application.AppContext;
using BRIRATOR.QualiLook.Application.Configuration;
using BRIRATOR.QualiLook.Application.Users;

namespace BRIRATOR.QualiLook.Setup.ActiveDirectoryIntegrator
{
    class Configurator
    {
        [STAThread]
        static void Main(string[] args)
        {
            if (args.Length > 0 && args[0].NotEmpty())
            {
                // Boolean.Parse accepts "true" or "false" in any case and throws FormatException
                // otherwise, so nothing is stored.
                bool useAD = Boolean.Parse(args[0]);
                AppContext context = AppContext.InitializeNew();
                context.Settings.Authentication.Type = useAD ? AuthenticationType.ActiveDirectory : AuthenticationType.Embedded;
                Console.WriteLine("AuthenticationType: {0}", context.Settings.Authentication.Type);
                ConfigurationManager.StoreSettings(context);
            }
        }
    }
}
