using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace JalteVex.Utils
{
    /// <summary>
    /// Runs work on worker threads and hands actions back to the main thread, where SaltrUnity's
    /// Update runs them.
    /// </summary>
    public static class SLTAsyncManager
    {
        private static readonly Queue<Action> MainThreadQueue = new Queue<Action>();

        public static void RunAsync(Action action)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            });
        }

        public static void QueueOnMainThread(Action action)
        {
            lock (MainThreadQueue)
            {
                MainThreadQueue.Enqueue(action);
            }
        }

        /// <summary>
        /// Runs every action queued so far, in order.
        /// </summary>
        public static void RunMainThreadQueue()
        {
            List<Action> actions;
            lock (MainThreadQueue)
            {
                if (MainThreadQueue.Count == 0)
                {
                    return;
                }
                actions = new List<Action>(MainThreadQueue);
                MainThreadQueue.Clear();
            }

            foreach (var action in actions)
            {
                action();
            }
        }
    }
}
