/*
 * Condition that periodically requests a fixed web address and passes when the measured
 * connectivity matches the expected availability. The ping state is static, so every instance
 * shares one result and one request in flight.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections;
using UnityEngine;

namespace Cars.SMConditions.Networking
{
    [Category("Sytavan_Networking")]
    public class NetworkConnectionConditionTask : ConditionTask
    {
        [RequiredField]
        public BBParameter<bool> _networkAvailable;
        [RequiredField]
        public BBParameter<int> _pingsPerSecond;

        private static bool _connected;
        private static bool _checkStarted;
        private static bool _checkComplete;
        private static float _lastPingTime;
        private static WWW _request;

        protected override bool OnCheck()
        {
            // A new request starts only when none is pending and more than _pingsPerSecond seconds
            // have passed since the last one. With a value of 5, checks made in between reuse the
            // last result.
            if ((!_checkStarted || _request == null || _request.isDone) && Time.time - _lastPingTime > _pingsPerSecond.value)
            {
                _checkStarted = true;
                _lastPingTime = Time.time;
                StartCoroutine(CheckConnection());
            }

            if (_checkComplete)
            {
                bool connectedAsExpected = (_connected == _networkAvailable.value);

                return connectedAsExpected;
            }

            return false;
        }

        private IEnumerator CheckConnection()
        {
            WWW www = new WWW("https://www.bing.com/");
            _request = www;
            yield return www;
            if (www.isDone)
            {
                _checkStarted = false;
                _checkComplete = true;
                // Any request error, including having no network, marks the connection as down.
                if (www.error != null)
                {
                    _connected = false;
                }
                else
                {
                    _connected = true;
                }
            }
        }
    }
}
