namespace UIProtocolServer
{
    using UIProtocol;
    using WelneTec.TelnoVan.TelnoVan;
    using System.Collections.Generic;
    using System.IO;
    

    /// <summary>
    /// Main entry point for the UIPservice application
    /// </summary>
    public class MainClass
    {  
        /// <summary>
        /// Main entry point for the UIPService console application
        /// </summary>
        public static void Main()
        {
            UIProtocol.UIProtocolServer uipm = new UIProtocol.UIProtocolServer();
            uipm.Start();
            // This must follow Start, because the Gal, and with it the loaded applications, only
            // exist once Start has succeeded.
            TelnoVan generator = new TelnoVan(GetAllAbstractInterfaces(uipm.Gal.UIPApplications));
            uipm.AssignTelnoVan(generator);
            
            // Init handlers start last, after the generator has been assigned to the server.
            uipm.Gal.UIEventManager.StartInitHandlers();
        }
        
        /// <summary>
        /// Extracts all recursively abstract interface files from application packages
        /// </summary>
        /// <param name="uipApplications">is yet-another 'C' list of application packages</param>
        /// <returns>returns array of all abstract interface descriptors found in packages</returns>
        static private FileInfo[] GetAllAbstractInterfaces(List<UIPApplication.UIPApplication> uipApplications)
        {
            // Flattens the per-application arrays. An application that is not backed by a package
            // contributes nothing, because its arrays are empty.
            List<FileInfo> abstractInterfaces = new List<FileInfo>();
            foreach (UIPApplication.UIPApplication uipApp in uipApplications)
            {
                abstractInterfaces.AddRange(uipApp.AbstractInterfaces);
            }

            return abstractInterfaces.ToArray();
        }

        public void Run()
        {
            System.Diagnostics.Trace.WriteLine("$projectname$ entry point called", "Information");

        }

        public bool OnStart()
        {
            MainClass.Main();
            // This is only reached if Main returns normally. A start failure throws before the
            // connection limit is set.
            System.Net.ServicePointManager.DefaultConnectionLimit = 12;
            return true;
        }
    }
  }
