// Stand-in for the service host: it does the host's part and no more. It loads the service
// assembly, creates the service that carries a [Contract] with a creation port, starts it, and
// ends when the node is shut down through the control panel.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Dss.Core.Attributes;
using Microsoft.Dss.ServiceModel.Dssp;
using Microsoft.Dss.ServiceModel.DsspServiceBase;

namespace DssHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string assemblyFile = args.Length > 0 ? args[0]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CSRescue.dll");
            DsspServiceBase service = StartService(Assembly.LoadFrom(assemblyFile));
            if (service == null)
            {
                Console.Error.WriteLine("No service with a contract in " + assemblyFile);
                return 1;
            }
            ControlPanelPort.WaitForShutdown(-1);
            Console.WriteLine("Node shut down.");
            // The node's end ends every service of it, whatever windows they still show.
            Environment.Exit(0);
            return 0;
        }

        /// <summary>Creates and starts the assembly's service; null when it holds none.</summary>
        public static DsspServiceBase StartService(Assembly assembly)
        {
            Type type = assembly.GetTypes().FirstOrDefault(t =>
                typeof(DsspServiceBase).IsAssignableFrom(t) && t.GetCustomAttributes(typeof(ContractAttribute), false).Length > 0);
            if (type == null) return null;
            var service = (DsspServiceBase)Activator.CreateInstance(type,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { new DsspServiceCreationPort() }, null);
            service.StartService();
            return service;
        }
    }
}
