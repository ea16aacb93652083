/*
 * A listener fed fingerprint data per timestamp and a timeline JSON string, then started and
 * stopped explicitly. It raises StartedListening and MatchFound, plus the timeline events it gets
 * from ITimelineEventService. CurrentTimeGuess exposes its time estimate.
 */
using System;

namespace Cars.WatchWithMe
{
    public interface IMovieListener : ITimelineEventService
    {
        double CurrentTimeGuess { get; }

        int FingerprintMismatchOffset { set; }

        double FingerprintMismatchScale { set; }

        event EventHandler<EventArgs> StartedListening;

        event EventHandler<EventArgs> MatchFound;

        void SetFingerprintForTime(uint timestamp, byte[] data);

        void SetTimelineJson(string json);

        void StartListening();

        void StopListening();

        void UpdateFingerprintManager();

        void Destroy();
    }
}
