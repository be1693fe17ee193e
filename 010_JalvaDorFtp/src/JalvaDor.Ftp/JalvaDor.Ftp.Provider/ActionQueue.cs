/*
 * Runs queued actions one at a time, in enqueue order, on a thread-pool work item that exists only
 * while work remains. Enqueue starts the worker when none runs, and the worker clears its flag and
 * pulses waiters once the queue is empty, which lets WaitForIdle return.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal sealed class SerialDispatcher
{
    private bool m_IsWorkerRunning;
    private readonly Queue<Action> m_Queue = new Queue<Action>();

    private void Worker(object param)
    {
        while (true)
        {
            Action action;

            lock (m_Queue)
            {
                if (m_Queue.Count == 0)
                {
                    m_Queue.TrimExcess();
                    // Cleared under the same lock Enqueue takes, so a later Enqueue always starts
                    // a fresh worker and no item is stranded.
                    m_IsWorkerRunning = false;
                    Monitor.PulseAll(m_Queue);
                    break;
                }
                action = m_Queue.Dequeue();
            }

            try
            {
                // Runs outside the lock, so Enqueue, Clear and WaitForIdle stay responsive during
                // long actions.
                action();
            }
            catch
            {
                // An action failing must not stop the worker; continue with the next one.
            }
        }
    }

    public void Enqueue(Action action)
    {
        lock (m_Queue)
        {
            m_Queue.Enqueue(action);

            if (!m_IsWorkerRunning)
            {
                // Start worker.
                m_IsWorkerRunning = true;
                try
                {
                    ThreadPool.QueueUserWorkItem(Worker);
                }
                catch
                {
                    m_IsWorkerRunning = false;
                    Monitor.PulseAll(m_Queue);
                    throw ;
                }
            }
        }
    }

    public void Clear()
    {
        lock (m_Queue)
        {
            m_Queue.Clear();
        }
    }

    public void WaitForIdle()
    {
        lock (m_Queue)
        {
            while (m_Queue.Count != 0 || m_IsWorkerRunning)
                Monitor.Wait(m_Queue);
        }
    }
}
