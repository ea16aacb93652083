/*
 * Lists the states an update strategy can be in, including audio, animation and connection-waiting
 * steps; None is the zero default.
 */
namespace Cars.ToyUpdate.Strategies
{
	public enum UpdateState
    {
        None,
        MainAppCorrupt,
        Nordic,
        ST,
        SetUpdateAudioCRC,
        AudioNoric,
        AudioImage,
        RequestingLastAudioBlock,
        SetAudioCRC,
        Animation,
        WaitingForInterrupt,
        AwaitingToyConnection,
        ProcessAudioFiles
    }
}
