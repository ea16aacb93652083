using System;
using System.Collections.Generic;

namespace Sytavan.Platform.Warehouse
{
  /// <summary>
  /// Everything logged in a session: the product, the event buckets and the transitions. Dirty
  /// is true while there is something not yet published.
  /// </summary>
  [Serializable()]
  public class Batch
  {
    public Profiler Product;

    public bool Dirty;

    public List<EventList> Events = new List<EventList> ();

    public List<Transition> Transitions = new List<Transition> ();

    public Batch (Profiler product)
    {
      Product = product;
    }
  }
}
