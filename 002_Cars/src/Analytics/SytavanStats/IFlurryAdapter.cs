using System.Collections.Generic;

namespace Analytics.SytavanStats
{
    /// <summary>
    /// The analytics service as the app uses it: a session, plain and timed events, and the user.
    /// </summary>
    public interface IFlurryAdapter
    {
        string ApiKey { get; set; }

        bool LogCrashes { get; set; }

        void StartSession();

        void LogEvent(string name, bool isTimed);

        void EndTimedEvent(string name);

        void LogParameterizedEvent(string name, Dictionary<string, string> parameters, bool isTimed);

        void SetUserId(string userId);
    }
}
