/*
 * Event arguments that carry the TimeState value reported with a time-state change event.
 */
using System;

namespace ALVITIA.Framework
{
   public class TimeStateChangedEventArgs : EventArgs
   {
      public TimeState NewState { get; set; }

      public TimeStateChangedEventArgs(TimeState newState)
      {
         NewState = newState;
      }    
   }
}
