/*
 * Asks the blackboard toy adapter to play audio from the configured starting sector, in the chosen
 * playback mode.
 */
using Cars.ToyAdapter;
using NodeCanvas.Framework;

namespace Cars.SMActionTasks.ToyAdapterActions
{
    public class PlayLMQAudioClipActionTask : ActionTask
    {
        public BBParameter<LMQToyAdapterContainerBehaviour> _toyAdapter;

        public int _clipStartingSector;

        public Sytavan.AudioPlaybackMode _playbackMode;

        protected override void OnExecute()
        {
            // The int sector is cast to ushort, so values above 65535 wrap: 70000 becomes 4464.
            _toyAdapter.value.PlayAudioFile((ushort)_clipStartingSector, _playbackMode);
            base.OnExecute();
        }
    }
}
