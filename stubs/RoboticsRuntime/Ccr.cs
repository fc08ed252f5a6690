// Stand-in for the Concurrency and Coordination Runtime: ports, receivers, interleaves and the
// WinForms adapter. Posted items are really dispatched to the receivers that are activated.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Microsoft.Ccr.Core
{
    /// <summary>
    /// Stands in for the CCR's ports, receivers, interleaves and WinForms adapter, handing each
    /// posted item to an activated receiver on a thread-pool thread.
    /// </summary>
    public interface ITask
    {
    }

    public delegate IEnumerator<ITask> IteratorHandler<T>(T message);

    public interface IPort
    {
    }

    public class Port<T> : IPort
    {
        readonly Queue<T> pending = new Queue<T>();
        readonly List<Receiver<T>> receivers = new List<Receiver<T>>();

        public void Post(T item)
        {
            Receiver<T> receiver;
            lock (pending)
            {
                if (receivers.Count == 0) { pending.Enqueue(item); return; }
                receiver = receivers[0];
                if (!receiver.Persist) receivers.RemoveAt(0);
            }
            receiver.Dispatch(item);
        }

        public int ItemCount { get { lock (pending) return pending.Count; } }

        internal void Attach(Receiver<T> receiver)
        {
            var drained = new List<T>();
            lock (pending)
            {
                while (pending.Count > 0)
                {
                    drained.Add(pending.Dequeue());
                    if (!receiver.Persist) break;
                }
                if (receiver.Persist || drained.Count == 0) receivers.Add(receiver);
            }
            foreach (T item in drained) receiver.Dispatch(item);
        }
    }

    public class PortSet : IPort
    {
    }

    public class PortSet<T0, T1> : PortSet
    {
        public readonly Port<T0> P0 = new Port<T0>();
        public readonly Port<T1> P1 = new Port<T1>();
        public void Post(T0 item) { P0.Post(item); }
        public void Post(T1 item) { P1.Post(item); }
        public static implicit operator Port<T0>(PortSet<T0, T1> set) { return set.P0; }
        public static implicit operator Port<T1>(PortSet<T0, T1> set) { return set.P1; }
    }

    public class PortSet<T0, T1, T2, T3> : PortSet
    {
        public readonly Port<T0> P0 = new Port<T0>();
        public readonly Port<T1> P1 = new Port<T1>();
        public readonly Port<T2> P2 = new Port<T2>();
        public readonly Port<T3> P3 = new Port<T3>();
        public void Post(T0 item) { P0.Post(item); }
        public void Post(T1 item) { P1.Post(item); }
        public void Post(T2 item) { P2.Post(item); }
        public void Post(T3 item) { P3.Post(item); }
    }

    /// <summary>A receiver runs its handler for each item posted to its port.</summary>
    public abstract class ReceiverTask : ITask
    {
        internal object Gate;
        internal abstract void Activate();
    }

    public class Receiver<T> : ReceiverTask
    {
        readonly Port<T> port;
        readonly IteratorHandler<T> handler;
        public bool Persist { get; private set; }

        public Receiver(bool persist, Port<T> port, IteratorHandler<T> handler)
        {
            Persist = persist; this.port = port; this.handler = handler;
        }

        internal override void Activate() { port.Attach(this); }

        internal void Dispatch(T item)
        {
            ThreadPool.QueueUserWorkItem(delegate
            {
                if (Gate != null) { lock (Gate) Run(item); }
                else Run(item);
            });
        }

        void Run(T item)
        {
            IEnumerator<ITask> steps = handler(item);
            if (steps == null) return;
            while (steps.MoveNext())
            {
                // A yielded receiver is only activated, and the iterator goes on at once; the CCR
                // resumes the iterator only after that receiver has handled its item.
                var inner = steps.Current as ReceiverTask;
                if (inner != null) inner.Activate();
            }
        }
    }

    public class ReceiverGroup
    {
        internal readonly ReceiverTask[] Receivers;
        protected ReceiverGroup(ReceiverTask[] receivers) { Receivers = receivers; }
    }

    public class TeardownReceiverGroup : ReceiverGroup
    {
        public TeardownReceiverGroup(params ReceiverTask[] receivers) : base(receivers) { }
    }

    public class ExclusiveReceiverGroup : ReceiverGroup
    {
        public ExclusiveReceiverGroup(params ReceiverTask[] receivers) : base(receivers) { }
    }

    public class ConcurrentReceiverGroup : ReceiverGroup
    {
        public ConcurrentReceiverGroup(params ReceiverTask[] receivers) : base(receivers) { }
    }

    /// <summary>Teardown and exclusive receivers never run at the same time; concurrent ones run freely.</summary>
    public class Interleave : ReceiverTask
    {
        readonly ReceiverGroup[] groups;

        public Interleave(TeardownReceiverGroup teardown, ExclusiveReceiverGroup exclusive, ConcurrentReceiverGroup concurrent)
        {
            groups = new ReceiverGroup[] { teardown, exclusive, concurrent };
        }

        internal override void Activate()
        {
            object gate = new object();
            foreach (ReceiverGroup group in groups)
                foreach (ReceiverTask receiver in group.Receivers)
                {
                    // Concurrent receivers get no gate, so here they can run while an exclusive or
                    // teardown handler runs. The CCR keeps them out during an exclusive handler,
                    // and a teardown handler there also ends the interleave.
                    if (!(group is ConcurrentReceiverGroup)) receiver.Gate = gate;
                    receiver.Activate();
                }
        }
    }

    public static class Arbiter
    {
        public static Interleave Interleave(TeardownReceiverGroup teardown, ExclusiveReceiverGroup exclusive, ConcurrentReceiverGroup concurrent)
        {
            return new Interleave(teardown, exclusive, concurrent);
        }

        public static Receiver<T> ReceiveWithIterator<T>(bool persist, Port<T> port, IteratorHandler<T> handler)
        {
            return new Receiver<T>(persist, port, handler);
        }

        public static Receiver<T0> ReceiveWithIterator<T0, T1>(bool persist, PortSet<T0, T1> portSet, IteratorHandler<T0> handler)
        {
            return new Receiver<T0>(persist, portSet.P0, handler);
        }

        /// <summary>Activates the given receivers on their ports.</summary>
        public static void Activate(params ITask[] tasks)
        {
            foreach (ITask task in tasks)
            {
                var receiver = task as ReceiverTask;
                if (receiver != null) receiver.Activate();
            }
        }
    }
}

namespace Microsoft.Ccr.Adapters.WinForms
{
    using System.Windows.Forms;

    public delegate Form FormHandler();

    public class RunForm
    {
        public readonly FormHandler Handler;
        public RunForm(FormHandler handler) { Handler = handler; }
    }

    /// <summary>Creates each posted form on its own STA thread and runs its message loop there.</summary>
    public class WinFormsServicePort
    {
        public Thread Post(RunForm runForm)
        {
            var thread = new Thread(delegate ()
            {
                Form form = runForm.Handler();
                if (form != null && !form.IsDisposed) Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return thread;
        }
    }
}
