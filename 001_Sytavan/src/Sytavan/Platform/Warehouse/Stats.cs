using System;
using Sytavan.Platform.Warehouse.Spidey;

namespace Sytavan.Platform.Warehouse
{
  public class Stats
  {
    public enum ID
    {
      CarsLMQ = 0x10
    }

    public struct TransitionHandlers<N,X>
      where N : EventArgs
      where X : EventArgs
    {
      public readonly EventHandler<N> Enter;

      public readonly EventHandler<X> Exit;

      public TransitionHandlers (EventHandler<N> enter, EventHandler<X> exit)
      {
        Enter = enter;
        Exit = exit;
      }
    }

    /// <summary>
    /// The static initializer provides a session ID even before Init; Init replaces it.
    /// </summary>
    public static string Session = Guid.NewGuid ().ToString ();

    public static string Mode = Guid.Empty.ToString ();

    public static Batch batch;

    /// <summary>
    /// Initialize with specified Profiler and reset the Profile event.
    /// </summary>
    public static void Init (Profiler profiler)
    {
      // Init must run before Register or Transition. Both dereference batch, which stays null
      // until it is assigned here.
      Session = Guid.NewGuid ().ToString ();
      // Mode is reset before the first transition, so "Initialize" takes no parent from an earlier
      // Init.
      Mode = Guid.Empty.ToString ();
      batch = new Batch (profiler) { Dirty = true };
      // Entering "Initialize" adds a Transition and makes its ID the current Mode, so every later
      // transition is parented under it.
      Transition<EventArgs,EventArgs> ("Initialize").Enter (null, null);
      // Profile here resolves to Warehouse.Profile, because the enclosing namespace takes
      // precedence over the Spidey using directive. It is the device snapshot built from profiler.
      EventHandler<Profile> log = Register<Profile> ("Profiles");
      log (null, new Profile (profiler));
    }

    /// <summary>
    /// Registers a named event bucket with single event source.
    /// </summary>
    /// <description>
    /// This method accepts a unique key and adds a EventHandler<T> to log events emitted
    /// from the provided source. Should the source be null a no-op handler is used in its
    /// place. Lazily creates the named EventList in the batch if it does not exist yet.
    /// </description>
    public static EventHandler<T> Register<T> (string key, EventHandler<T> source)
      where T: BaseEvent
    {
      // This is a linear search by name. Registering the same key again reuses the first matching
      // list, so both handlers log into one bucket.
      EventList events = null;
      foreach (EventList list in batch.Events) {
        if(list.Name == key) {
          events = list;
          break;
        }
      }
      if(events == null) {
        events = new EventList (key);
        batch.Events.Add (events);
        batch.Dirty = true;
      }
      // The source handler runs first, then the event is appended and the batch is marked dirty.
      return Nop (source) + new EventHandler<T> ((object sender, T e) => {
        events.Add (e);
        batch.Dirty = true;
      });
    }

    /// <summary>
    /// Registers a named event bucket without an additional event source.
    /// </summary>
    /// <param name="key">
    /// The key used to name the event bucket. All keys must be unique.
    /// </param>
    /// <typeparam name="T">The BaseEvent type that will be logged.</typeparam>
    public static EventHandler<T> Register<T> (string key)
      where T: BaseEvent
    {
      return Register<T> (key, null);
    }

    /// <summary>
    /// Registers a named event bucket with source event observers for state transitions and enter/exit events.
    /// </summary>
    /// <note>
    /// Delegates may be combined. The + operator returns a newly allocated combined delegate.
    /// If either delegate is null then the returned delegate will be equal to the non-null one.
    /// The TransitionNop() methods protect against this.
    /// </note>
    /// <description>
    /// This method provides a simple way to log enter and exit transitions. The supplied enter handler
    /// is combined with a handler that records a new Transition for the mode in the batch; the supplied
    /// exit handler is combined with a handler that restores the mode that was current before enter.
    /// </description>
    /// <typeparam name="N">EventArgs subclass that contains the payload (timestamp) for enter transition events</typeparam>
    /// <typeparam name="X">EventArgs subclass that contains the payload (timestamp) for exit transition events</typeparam>
    /// <param name="mode">Unique name for the group transitions</param>
    /// <param name="enter">The handler that will be invoked for N EventArgs and must accept (object, N)</param>
    /// <param name="exit">The handler that will be invoked for X EventArgs and must accept (object, X)</param>
    public static TransitionHandlers<N, X> Transition<N, X > (string mode, EventHandler<N> enter, EventHandler<X> exit)
      where N: EventArgs
      where X: EventArgs
    {
      // Each Enter call adds a Transition after the caller's handler, which sets Stats.Mode to the
      // new ID. Exit records nothing, but restores Stats.Mode to the mode that was current before
      // Enter, so the next Enter nests under that parent.
      string parent = null;
      return new TransitionHandlers<N,X>(
        TransitionNop (enter) + new EventHandler<N> ((object sender, N e) => {
          parent = Mode;
          batch.Transitions.Add (new Transition (mode));
          batch.Dirty = true;
        }),
        TransitionNop (exit) + new EventHandler<X> ((object sender, X e) => {
          if (parent != null) {
            Mode = parent;
          }
        }));
    }

    /// <summary>
    /// Registers a transition bucket with single event source observer for state transitions and enter/exit events.
    /// </summary>
    /// <description>
    /// This method, which uses the no-op default handlers, performs the exact same action as its overload. Use it
    /// for the cases when you don't need to register additional actions that take place on the N or X events.
    /// </description>
    /// <param name="mode">Unique name for the group transitions</param>
    /// <typeparam name="N">EventArgs subclass that contains the payload (timestamp) for enter transition events</typeparam>
    /// <typeparam name="X">EventArgs subclass that contains the payload (timestamp) for exit transition events</typeparam>
    /// <returns>A transition object that can be used to logging state transitions.</returns>
    public static TransitionHandlers<N, X> Transition<N, X> (string mode)
      where N: EventArgs
      where X: EventArgs
    {
      return Transition<N, X> (mode, null, null);
    }

    /// <summary>
    /// Helper method returns a no-op handler if the provided EventHandler<T> is null
    /// </summary>
    private static EventHandler<T> Nop<T>(EventHandler<T> handler)
      where T: BaseEvent
    {
      // Returning a non-null handler keeps the + in Register from collapsing to the logging
      // delegate alone.
      if (handler == null) {
        return new EventHandler<T> ((object sender, T e) => { });
      }
      return handler;
    }

    /// <summary>
    /// Helper method returns a no-op handler if the provided EventHandler<T> is null
    /// </summary>
    private static EventHandler<T> TransitionNop<T>(EventHandler<T> handler)
      where T : EventArgs
    {
      if (handler == null) {
        return new EventHandler<T> ((object sender, T e) => { });
      }
      return handler;
    }
  }
}
