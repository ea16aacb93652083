using System;

namespace Sytavan.Platform.Warehouse
{
  [Serializable()]
  public class Transition
  {
    /// <summary>
    /// The unique Id (aka PUID)
    /// </summary>
    public string ID = Guid.NewGuid ().ToString ();

    /// <summary>
    /// The Guid of the parent state mode
    /// </summary>
    /// <remarks>
    /// This is used so tiers of state transitions can be logged and aggregated
    /// with not only independent state, but state that has containership.
    /// </remarks>
    public string ParentID = Stats.Mode;

    /// <summary>
    /// The Guid of this Transitions application session
    /// </summary>
    public string Session = Stats.Session;

    /// <summary>
    /// The time of the transition as a UTC string (System.DateTime.UtcNow->ToString("O"))
    /// </summary>
    public string Timestamp = Warehouse.Timestamp.Now;

    /// <summary>
    /// The arbitary mode of the of the transition
    /// </summary>
    public string Mode;

    /// <summary>
    /// Field initializers run before this body, so ParentID captures the previous Stats.Mode before
    /// this transition's ID becomes the current Mode. If Mode were set first, a transition would
    /// become its own parent.
    /// </summary>
    public Transition (string mode)
    {
      Stats.Mode = ID;
      Mode = mode;
    }
  }
}
