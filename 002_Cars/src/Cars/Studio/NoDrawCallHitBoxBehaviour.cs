/*
 * A UI Graphic that builds an empty mesh, so it draws nothing but stays a raycast target.
 */
using UnityEngine.UI;

namespace Cars.Studio
{
    public class NoDrawCallHitBoxBehaviour : Graphic
    {
        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear ();
        }
    }
}
