/*
 * Adds BB-8 commands and events on top of the V1 base toy. Each command method puts its parameters
 * into a string-to-string dictionary, wraps them in a command sistr through SistrFactory and sends
 * the result with SendSistr. The constructor subscribes to the base class's async messages and
 * responses. Collision notices then raise CollisionDetected, and "getautonomyoptionflags" replies
 * that carry "flg" raise AnimateInChargerOptionsFlagsReceived.
 */
namespace Sytavan
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    public class BB8Toy : SytavanV1AbstractToy, ICollisionReportable, IAnimateInChargerCapable
    {
        public event EventHandler<EventArgs> CollisionDetected;
        public event EventHandler<AnimateInChargerOptionFlagsReceivedEventArgs> AnimateInChargerOptionsFlagsReceived;

        /// <summary>
        /// EnableCollisionDetection sends these constants as the "meth", "xth", "xsp", "yth", "ysp"
        /// and "dt" parameters, each converted with ToString.
        /// </summary>
        private const int CollisionMethod = 1;
        private const int CollisionxThreshold = 200;
        private const int CollisionxSpeed = 0;
        private const int CollisionyThreshold = 125;
        private const int CollisionySpeed = 0;
        private const int CollisionDeadTime = 100;

        public BB8Toy(IntPtr nativeToy, string discoveryString) : base(nativeToy, discoveryString)
        {
            ReceivedAsyncMessage += OnReceivedAsyncMessage;
            ReceivedResponse += OnReceivedResponse;
        }

        #region Public Methods

        /// <summary>
        /// Sends the constant settings above as a "cfgcoldet" command. For example, the "xth" value
        /// is "200" and the "dt" value is "100".
        /// </summary>
        public void EnableCollisionDetection()
        {
            var settingsDictionary = new Dictionary<string, string>
                                         {
                                             { "meth", CollisionMethod.ToString() },
                                             { "xth", CollisionxThreshold.ToString() },
                                             { "xsp", CollisionxSpeed.ToString() },
                                             { "yth", CollisionyThreshold.ToString() }, 
                                             { "ysp", CollisionySpeed.ToString() },
                                             { "dt", CollisionDeadTime.ToString() },
                                         };
            var sistr = SistrFactory.MakeCommandSistr("cfgcoldet", settingsDictionary);

            SendSistr(sistr);
        }

        /// <summary>
        /// Sends the same "cfgcoldet" command as EnableCollisionDetection, with all six parameters
        /// set to "0".
        /// </summary>
        public void DisableCollisionDetection()
        {
            var settingsDictionary = new Dictionary<string, string>
                                         {
                                             { "meth", "0" },
                                             { "xth", "0" },
                                             { "xsp", "0" },
                                             { "yth", "0" }, 
                                             { "ysp", "0" },
                                             { "dt", "0" },
                                         };
            var sistr = SistrFactory.MakeCommandSistr("cfgcoldet", settingsDictionary);

            SendSistr(sistr);
        }

        /// <summary>
        /// Joins the flags into one lowercase, comma-separated "flg" value. For example, members
        /// named Foo and Bar give "foo,bar". The list must not be null, because its Count is read
        /// first.
        /// </summary>
        public void SetAnimateInChargerOptionFlags(List<AnimateInChargerOptionFlagsReceivedEventArgs.AnimateInChargerOptionFlags> optionFlags)
        {
            var allFlags = new List<string>();
            
            // An empty list sends "none", so the "flg" value is never an empty string.
            if (optionFlags.Count == 0)
            {
                allFlags.Add("none");
            }
            
            for (var i = 0; i < optionFlags.Count; i++)
            {
                allFlags.Add(optionFlags[i].ToString().ToLower());
            }

            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "flg", string.Join(",", allFlags.ToArray()) }
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setautonomyoptionflags", paramsDictionary);

            SendSistr(sistr);
        }

        /// <summary>
        /// No parameters are sent. The reply comes back later as a GetAutonomyOptionFlags response
        /// and is handled in OnReceivedResponse.
        /// </summary>
        public void RequestAnimateInChargerOptionFlags()
        {
            var sistr = SistrFactory.MakeCommandSistr("getautonomyoptionflags", null);

            SendSistr(sistr);
        }

        /// <summary>
        /// Both values are sent unchanged as decimal text. For example, 30 and 120 send
        /// minsleepseconds "30" and maxsleepseconds "120".
        /// </summary>
        public void SetAnimateInChargerTimeoutRange(ushort minTimeout, ushort maxTimeout)
        {
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "minsleepseconds", minTimeout.ToString() },
                                           { "maxsleepseconds", maxTimeout.ToString() }
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setautonomytimeout", paramsDictionary);

            SendSistr(sistr);
        }

        /// <summary>
        /// Float values use float.ToString with the invariant culture, so the decimal separator
        /// is always a period.
        /// </summary>
        public void SetAnimateInChargerConfiguration(byte numAnimations, float percentPitch, float percentRoll, float percentYaw)
        {
            // For example, 3, 0.25f, 0.5f and 1f are sent as "3", "0.25", "0.5" and "1".
            var paramsDictionary = new Dictionary<string, string>
                                       {
                                           { "numanimations", numAnimations.ToString() },
                                           { "percentpitch", percentPitch.ToString(CultureInfo.InvariantCulture) },
                                           { "percentroll", percentRoll.ToString(CultureInfo.InvariantCulture) },
                                           { "percentyaw", percentYaw.ToString(CultureInfo.InvariantCulture) }
                                       };

            var sistr = SistrFactory.MakeCommandSistr("setautonomyconfig", paramsDictionary);

            SendSistr(sistr);
        }

        #endregion

        #region Private Instance Methods

        /// <summary>
        /// The event is raised only when a handler is attached and the reply has an "flg" entry.
        /// The text is split on commas, so "none" gives a one-element array and "foo,bar" gives two
        /// elements.
        /// </summary>
        private void OnReceivedResponse(object sender, ToyReceivedResponseEventArgs toyReceivedResponseEventArgs)
        {
            var response = toyReceivedResponseEventArgs.Response;

            if (response.Type == Response.ResponseType.GetAutonomyOptionFlags && AnimateInChargerOptionsFlagsReceived != null)
            {
                var data = response.Data;
                string flgString;

                if (data.TryGetValue("flg", out flgString))
                {
                    var flagsArray = flgString.Split(',');

                    AnimateInChargerOptionsFlagsReceived(this, new AnimateInChargerOptionFlagsReceivedEventArgs(flagsArray));
                }
            }
        }

        /// <summary>
        /// Every other async message type is ignored by this handler.
        /// </summary>
        private void OnReceivedAsyncMessage(object sender, ToyReceivedAsyncMessageEventArgs toyReceivedAsyncMessageEventArgs)
        {
            var asyncMessage = toyReceivedAsyncMessageEventArgs.AsyncMessage;

            if (asyncMessage.Type == AsyncMessage.AsyncMessageType.CollisionDetected && CollisionDetected != null)
            {
                CollisionDetected(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
