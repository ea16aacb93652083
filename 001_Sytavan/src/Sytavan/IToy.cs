using System;
using System.Collections.Generic;

namespace Sytavan
{
    /// <summary>
    /// Sends a "sistr" to a toy; returns 0 on success or a negative error code.
    /// </summary>
    public interface ISistrSender
    {
        int SendSistr(string sistr);
        int SendSistr(string sistr, out string outData);
    }

    /// <summary>
    /// A toy found and created by ToyBox: its name, identifier, connection state and the traffic it
    /// receives.
    /// </summary>
    public interface IToy : ISistrSender
    {
        string Name { get; }
        string Identifier { get; }
        ToyState State { get; }

        event EventHandler<ToyReceivedResponseEventArgs> ReceivedResponse;
        event EventHandler<ToyReceivedAsyncMessageEventArgs> ReceivedAsyncMessage;
    }

    public interface ISensorControlProvider
    {
        SensorControl SensorControl { get; }
    }

    /// <summary>
    /// Restricts which toys discovery reports; the dictionary is sent with settoyfilter.
    /// </summary>
    public interface IToyFilter
    {
        IDictionary<string, string> GetDataDictionary();
    }
}
