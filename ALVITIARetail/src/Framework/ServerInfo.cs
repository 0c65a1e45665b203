/*
 * Holds process-wide server state in static members: the selected server id, a sync flag and a
 * readiness gate. Callbacks passed to WhenReady run at once when ready, otherwise they wait in a
 * queue until MakeReady runs them in the order they were registered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    public class ServerInfo
    {
        private static readonly List<Action> WhenReadyActions = new List<Action>();

        public static bool DoCompleteSync;
        public static bool IsReady = false;

        public static ServerIdentifier SelectedServerId { get; private set; }

        public static void SetSelectedServerId(ServerIdentifier server_id)
        {
            SelectedServerId = server_id;
        }

        public static void WhenReady(Action a)
        {
            if (IsReady)
            {
                a();
            }
            else
            {
                WhenReadyActions.Add(a);
            }
        }

        public static void MakeReady()
        {
            IsReady = true;
            // The queue is copied and cleared before any callback runs, so a callback that calls
            // WhenReady runs directly (IsReady is already true) rather than adding to the list
            // being looped over.
            Action[] actions = WhenReadyActions.ToArray();
            WhenReadyActions.Clear();
            foreach (var wait in actions)
            {
                try
                {
                    wait();
                }
                catch (Exception ex)
                {
                    // A callback that throws is logged and the loop goes on with the rest.
                    Log.Fatal(ex);
                }
            }
        }
    }
}
