/*
 * Plays a combo sound through the Wwise sound engine whenever RepairIconMatchBehaviour raises
 * ComboApplied, picking one of three configured ambient events by combo count. It subscribes in
 * Start and unsubscribes on destroy.
 */
using UnityEngine;

namespace Cars.PitStopPanic
{
    public class RepairIconMatchSoundsBehaviour : MonoBehaviour
    {
        [SerializeField]
        private RepairIconMatchBehaviour _repairIcons;

        [SerializeField]
        private AkAmbient _2CreateCombo;

        [SerializeField]
        private AkAmbient _3CreateCombo;

        [SerializeField]
        private AkAmbient _4CreateCombo;
      
        private void Start()
        {
            _repairIcons.ComboApplied += RepairIcons_ComboApplied;
        }


        private void RepairIcons_ComboApplied(object sender, ComboAppliedEventArgs e)
        {
            PlayComboSound(e.ComboCount);
        }

        private void PlayComboSound(int comboCount)
        {
            // Only counts 2, 3 and 4 have sounds; a count of 1 or above 4 plays nothing. Each
            // event is posted on the GameObject of its own AkAmbient.
            switch (comboCount)
            {
                case 2:
                    AkSoundEngine.PostEvent((uint)_2CreateCombo.eventID, _2CreateCombo.gameObject);
                    break;
                case 3:
                    AkSoundEngine.PostEvent((uint)_3CreateCombo.eventID, _3CreateCombo.gameObject);
                    break;
                case 4:
                    AkSoundEngine.PostEvent((uint)_4CreateCombo.eventID, _4CreateCombo.gameObject);
                    break;
            }
        }

        private void OnDestroy()
        {
            if (_repairIcons != null)
            {
                _repairIcons.ComboApplied -= RepairIcons_ComboApplied;
            }
        }
    }
}
