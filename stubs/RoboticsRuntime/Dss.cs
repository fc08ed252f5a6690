// Stand-in for the Decentralized Software Services runtime: service attributes, the service base
// class, the DSSP message types and the node's control panel that shuts the node down.
using System;
using System.Threading;
using Microsoft.Ccr.Core;

namespace Microsoft.Dss.Core.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContractAttribute : Attribute
    {
        public string Identifier { get; private set; }
        public ContractAttribute(string identifier) { Identifier = identifier; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ServiceStateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
    public class ServicePortAttribute : Attribute
    {
        public string Path { get; private set; }
        public bool AllowMultipleInstances { get; set; }
        public ServicePortAttribute() { }
        public ServicePortAttribute(string path) { Path = path; }
    }

    public enum PartnerCreationPolicy { UseExisting, CreateAlways, UseExistingOrCreate }

    [AttributeUsage(AttributeTargets.Field)]
    public class PartnerAttribute : Attribute
    {
        public string Name { get; private set; }
        public string Contract { get; set; }
        public PartnerCreationPolicy CreationPolicy { get; set; }
        public PartnerAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class DataMemberAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class DataContractAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ServiceHandlerAttribute : Attribute { }
}

namespace Microsoft.Dss.ServiceModel.Dssp
{
    public class DsspServiceCreationPort : Port<object> { }
    public class DsspDefaultLookup { }
    public class DsspDefaultDrop { }
    public class Get { }

    public class SubscribeRequestType { }

    public class Subscribe
    {
        public SubscribeRequestType Body = new SubscribeRequestType();
        public Port<object> ResponsePort = new Port<object>();
    }
}

namespace Microsoft.Dss.Services.SubscriptionManager
{
    using Microsoft.Dss.ServiceModel.Dssp;
    using System.Collections.Generic;

    [AttributeUsage(AttributeTargets.Field)]
    public class SubscriptionManagerPartnerAttribute : Attribute { }

    /// <summary>Keeps the subscribers that the service hands to it.</summary>
    public class SubscriptionManagerPort
    {
        public readonly List<Port<object>> Subscribers = new List<Port<object>>();
    }
}

namespace Microsoft.Dss.ServiceModel.DsspServiceBase
{
    using Microsoft.Ccr.Adapters.WinForms;
    using Microsoft.Dss.ServiceModel.Dssp;
    using Microsoft.Dss.Services.SubscriptionManager;

    /// <summary>The node's control panel; Shutdown ends the node that hosts the services.</summary>
    public class ControlPanelPort
    {
        static readonly ManualResetEvent shutdown = new ManualResetEvent(false);

        /// <summary>
        /// Shutdown only sets a static event that every ControlPanelPort shares, and
        /// WaitForShutdown waits on that event; no service or node is stopped, whereas the
        /// runtime's control panel ends the node. The event stays set until Reset, so every later
        /// WaitForShutdown returns true at once.
        /// </summary>
        public void Shutdown() { shutdown.Set(); }

        /// <summary>Waits until a service shuts the node down; false when the timeout passes first.</summary>
        public static bool WaitForShutdown(int millisecondsTimeout) { return shutdown.WaitOne(millisecondsTimeout); }

        public static void Reset() { shutdown.Reset(); }
    }

    public class DsspServiceBase
    {
        readonly ControlPanelPort controlPanelPort = new ControlPanelPort();
        readonly WinFormsServicePort winFormsServicePort = new WinFormsServicePort();

        public DsspServiceBase(DsspServiceCreationPort creationPort) { }

        protected virtual void Start() { }

        /// <summary>Called by the host once the service is created.</summary>
        public void StartService() { Start(); }

        protected void Activate(params ITask[] tasks) { Arbiter.Activate(tasks); }

        protected ControlPanelPort ControlPanelPort { get { return controlPanelPort; } }

        protected WinFormsServicePort WinFormsServicePort { get { return winFormsServicePort; } }

        protected void SubscribeHelper(SubscriptionManagerPort submgrPort, SubscribeRequestType body, Port<object> responsePort)
        {
            lock (submgrPort.Subscribers) submgrPort.Subscribers.Add(responsePort);
            responsePort.Post(body);
        }
    }
}
