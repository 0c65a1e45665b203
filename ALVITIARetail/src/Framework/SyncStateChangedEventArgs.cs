/*
 * Event data that carries one SyncState value, passed in through the constructor.
 */
using System;

namespace ALVITIA.Framework
{
    public class SyncStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The setter is public, so any holder of the arguments can change the value.
        /// </summary>
        public SyncState NewState { get; set; }

        public SyncStateChangedEventArgs(SyncState newState)
        {
            NewState = newState;
        }
    }
}
