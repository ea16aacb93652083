/*
 * Holds one timeline event's tip texts, image paths, layout, weight and animation key, and IsEqual
 * compares all five fields by value.
 */
using System.Linq;

namespace Cars.WatchWithMe
{
    [System.Serializable]
    public struct EventData
    {
        public string[] TipTexts;
        public string[] ImagePaths;
        public int Layout;
        public int Weight;
        public string AnimationKey;

        /// <summary>
        /// Arrays match only when they have the same elements in the same order, and AnimationKey
        /// uses ordinal string equality, so field values differing only in letter case count as
        /// unequal.
        /// </summary>
        public bool IsEqual(EventData eventData)
        {
            if (!TipTexts.SequenceEqual(eventData.TipTexts))
            {
                return false;
            }
            
            if (!ImagePaths.SequenceEqual(eventData.ImagePaths))
            {
                return false;
            }

            if (Layout != eventData.Layout)
            {
                return false;
            }

            if (Weight != eventData.Weight)
            {
                return false;
            }
            
            if (AnimationKey != eventData.AnimationKey)
            {
                return false;
            }

            return true;
        }
    }
}
