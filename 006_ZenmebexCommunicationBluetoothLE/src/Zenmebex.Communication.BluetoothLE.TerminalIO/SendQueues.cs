using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Runs queued actions one at a time, in order, each as its own task. The next action starts only
/// from the continuation of the previous one.
/// </summary>
internal sealed class SerialTaskQueue
{
    bool isRunning;
    List<Task> queue = new List<Task>();
    object syncRoot = new object();

    public SerialTaskQueue()
    {
    }

    /// <summary>
    /// Adds the action to queue asynchronous.
    /// </summary>
    /// <param name="action">The action.</param>
    public void Enqueue(System.Action action)
    {
        AddActionToQueueAsync(action);
    }

    /// <summary>
    /// Adds the action to queue asynchronous.
    /// </summary>
    /// <param name="action">The action.</param>
    void AddActionToQueueAsync(System.Action action)
    {
        //wrap the action with the right code
        ActionHolder holder = new ActionHolder();
        holder.Callback = action;
        lock (syncRoot)
        {
            queue.Add(new Task(() => holder.Callback()));
            // If the pump is already running, the continuation of the current task will pick up
            // the new item.
            if (!isRunning)
                //start the message pump
                StartMessagePump();
        }
    }

    /// <summary>
    /// Starts the message pump.
    /// </summary>
    void StartMessagePump()
    {
        // The lock is re-entered when called from AddActionToQueueAsync or RecursivePoisonpill,
        // and Monitor allows this.
        lock (syncRoot)
        {
            isRunning = true;
            //get the task at the bottom of the queue
            Task task = queue.ElementAt(0);
            queue.RemoveAt(0);
            //start it
            task.Start();
            //register to the poison pill state for recursion
            task.ContinueWith(RecursivePoisonpill);
        }
    }

    /// <summary>
    /// Recursives the poisonpill.
    /// </summary>
    /// <param name="task">The task.</param>
    void RecursivePoisonpill(Task task)
    {
        lock (syncRoot)
        {
            // The continuation also runs when an action throws, so a failing action does not stop
            // later ones. isRunning is cleared under the same lock as Enqueue, so a new item is
            // never left without a pump.
            if (queue.Any())
                //work still needs to be done, start again on new thread
                StartMessagePump();
            else
                //else release
                isRunning = false;
        }
    }

    sealed class ActionHolder
    {
        public System.Action Callback;
    }
}

internal sealed class RawPacket
{
    readonly byte[] payload;
    readonly int timeout;
    public RawPacket(byte[] payload, int timeout)
    {
        this.payload = payload;
        this.timeout = timeout;
    }
    public byte[] GetPayload()
    {
        return payload;
    }
    public int GetTimeout()
    {
        return timeout;
    }
}

/// <summary>
/// A FIFO list with no locking. Enqueue rejects null. Dequeue on an empty queue throws, so callers
/// check HasItems first.
/// </summary>
internal sealed class PacketQueue
{
    readonly List<RawPacket> packets = new List<RawPacket>();
    public PacketQueue()
    {
    }
    List<RawPacket> GetPackets()
    {
        return packets;
    }
    public void Enqueue(RawPacket packet)
    {
        if (packet == null)
        {
            throw new System.ArgumentNullException(@"packet");
        }
        GetPackets().Add(packet);
    }
    public RawPacket Dequeue()
    {
        RawPacket packet = GetPackets().ElementAt(0);
        GetPackets().RemoveAt(0);
        return packet;
    }
    public bool HasItems()
    {
        return GetPackets().Any();
    }
}

/// <summary>
/// Each scheduled action runs after the previous one completes, starting from an already finished
/// task. TaskContinuationOptions.None also runs after a faulted antecedent, so a failure only shows
/// on the task returned for that action.
/// </summary>
internal sealed class ChainedTaskRunner
{
    Task current = Task.FromResult(0);
    object syncRoot = new object();
    public ChainedTaskRunner()
    {
    }
    public Task Schedule(System.Action action)
    {
        ActionCarrier carrier = new ActionCarrier();
        carrier.Callback = action;
        lock (syncRoot)
        {
            current = current.ContinueWith(antecedent => carrier.Callback(), CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            return current;
        }
    }
    public Task<T> Schedule<T>(System.Func<T> action)
    {
        FuncHolder<T> holder = new FuncHolder<T>();
        holder.Producer = action;
        lock (syncRoot)
        {
            // Typed results are chained the same way. The antecedent's outcome is ignored.
            Task<T> next = current.ContinueWith<T>(holder.RunProducer, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.Default);
            current = next;
            return next;
        }
    }
    sealed class ActionCarrier
    {

        public System.Action Callback;
    }
    sealed class FuncHolder<T>
    {

        public System.Func<T> Producer;

        internal T RunProducer(Task antecedent)
        {
            return Producer();
        }
    }
}
