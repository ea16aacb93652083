/*
 * Adds BB-9E commands and events on top of the V2 base toy. Command methods put their parameters
 * into a string dictionary, build a command sistr with SistrFactory and send it with SendSistr.
 * The constructor hooks the start and end of aiming to set the back LED to "1.0" and "0.0", and
 * creates a SensorControl for locator data. It also subscribes to async messages and responses.
 * Animation completion and secondary MCU version replies become AnimationFinished and
 * STVersionReceived, and PlayAudioFile responses with a sector become SoundTriggered.
 */
using System;
using Sytavan.Bridge;

#region Using Statements

using System.Collections.Generic;
using System.Globalization;

#endregion Using Statements

namespace Sytavan
{
    public class BB9EToy : SytavanV2AbstractToy, ISensorControlProvider, IAnimationPlayable, ISTVersionReadable
    {
        #region Public Properties & Fields
        public SensorControl SensorControl { get; private set; }

        public event EventHandler<EventArgs> AnimationFinished;
        public event EventHandler<SoundTriggeredEventArgs> SoundTriggered;
        public event EventHandler<FirmwareVersionEventArgs> STVersionReceived;
        #endregion

        #region Higher Public interface

        public BB9EToy(IntPtr nativeToy, string discoveryString) : base(nativeToy, discoveryString)
        {
            StartedAiming += new EventHandler<EventArgs>(OnStartedAiming);
            StoppedAiming += new EventHandler<EventArgs>(OnStoppedAiming);

            var sensorDataTypesAndRates = new Dictionary<SensorControl.SensorDataType, float>
            {
                { SensorControl.SensorDataType.Locator, 10 }
            };

            // The SensorControl gets this toy and a single data type, Locator, mapped to the value
            // 10.
            SensorControl = new SensorControl(this, sensorDataTypesAndRates);

            ReceivedAsyncMessage += OnReceivedAsyncMessage;
            ReceivedResponse += OnReceivedResponse;
        }
        #endregion Higher Public interface

        #region API

        /// <summary>
        /// Sends the index as "id" with "mode" fixed at "0". Completion is reported later through
        /// AnimationFinished when an ExecuteAnimationBundleComplete async message arrives.
        /// </summary>
        public void PlayAnimation(int index)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "id", index.ToString() },
                                           { "mode", "0" }
                                       };

            var command = SistrFactory.MakeCommandSistr("execanimationprofile", paramsDictionary);

            SendSistr(command);
        }

        /// <summary>
        /// Uses the same "setbackled" command that the aiming handlers send. For example, 0.75f is
        /// written as "0.75" whatever the device locale.
        /// </summary>
        public void SetAimLightBrightness(float brightness)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "bright", brightness.ToString(CultureInfo.InvariantCulture)}
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setbackled", paramsDictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// The brightness is written with the invariant culture. For example, 0.5f is sent as
        /// "0.5".
        /// </summary>
        public void SetHeadLED(float brightness)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "bright", brightness.ToString(CultureInfo.InvariantCulture)}
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setheadled", paramsDictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// Each channel is sent as its own invariant-culture string. For example, (1, 0.5, 0) gives
        /// r "1", g "0.5" and b "0".
        /// </summary>
        public void SetBodyLED(float r, float g, float b)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "r", r.ToString(CultureInfo.InvariantCulture)},
                                           { "g", g.ToString(CultureInfo.InvariantCulture)},
                                           { "b", b.ToString(CultureInfo.InvariantCulture)},
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setbodyled", paramsDictionary);
            SendSistr(sistr);
        }

        /// <summary>
        /// The answer arrives later in a GetSecondaryMcuVersionDone async message and is passed on
        /// through STVersionReceived.
        /// </summary>
        public void RequestSTVersion()
        {
            SendSistr(SistrFactory.MakeCommandSistr("getsecondarymcuversion", null));
        }

        #endregion API

        #region Private Internal
        /// <summary>
        /// When aiming starts, the back LED is set to "1.0", and OnStoppedAiming sets it back to
        /// "0.0". A later SetAimLightBrightness call replaces either value.
        /// </summary>
        private void OnStartedAiming(object sender, EventArgs eventArgs)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "bright", "1.0"}
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setbackled", paramsDictionary);
            SendSistr(sistr);
        }

        private void OnStoppedAiming(object sender, EventArgs eventArgs)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "bright", "0.0"}
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setbackled", paramsDictionary);
            SendSistr(sistr);
        }

        private void OnReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs toyReceivedAsyncMessageEventArgs)
        {
            var asyncMessage = toyReceivedAsyncMessageEventArgs.AsyncMessage;

            // Types with no case here are ignored by this handler.
            switch (asyncMessage.Type)
            {
                case AsyncMessage.AsyncMessageType.ExecuteAnimationBundleComplete:
                    if (AnimationFinished != null)
                    {
                        AnimationFinished(this, EventArgs.Empty);
                    }
                    break;

                case AsyncMessage.AsyncMessageType.GetSecondaryMcuVersionDone:
                    var data = asyncMessage.Data;
                    string version;
                    // When "vers" is missing, TryGetValue leaves version null, and
                    // STVersionReceived is still raised with that null value.
                    data.TryGetValue("vers", out version);

                    if (STVersionReceived != null)
                    {
                        STVersionReceived(this, new FirmwareVersionEventArgs(version));
                    }
                    break;
            }
        }

        private void OnReceivedResponse(object sender, ToyReceivedResponseEventArgs toyReceivedResponseEventArgs)
        {
            var response = toyReceivedResponseEventArgs.Response;

            // PlayAudioFile responses without a "sector" entry are dropped. The sector is parsed
            // as an integer, so "3" gives 3.
            if (response.Type == Response.ResponseType.PlayAudioFile && SoundTriggered != null)
            {
                var data = response.Data;
                if (data.ContainsKey("sector"))
                {
                    var sector = int.Parse(data["sector"]);
                    SoundTriggered(this, new SoundTriggeredEventArgs(sector));
                }
            }
        }

        #endregion Private Internal
    }
}
