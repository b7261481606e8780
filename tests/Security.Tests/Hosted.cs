using System;
using System.IO;
using System.Web.Hosting;

namespace Tests
{
    // Runs a test inside an ASP.NET application on the project folder (its web.config, bin/), as Telerik.Security runs in a
    // site: under Mono the membership, role and profile settings are read only from a hosted application's web.config.
    public class Hosted : MarshalByRefObject
    {
        static Hosted app;

        public static void Run(Action test)
        {
            if (app == null)
                app = (Hosted)ApplicationHost.CreateApplicationHost(typeof(Hosted), "/", Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/')));
            app.Invoke(test);
        }

        // The assertion exceptions of xunit can't cross back into the test's domain; their text can.
        public void Invoke(Action test)
        {
            try
            {
                test();
            }
            catch (Exception e)
            {
                throw new Exception(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
