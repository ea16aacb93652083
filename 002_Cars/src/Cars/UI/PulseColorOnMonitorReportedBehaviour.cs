/*
 * Fades an image's alpha from one colour's alpha to another and back each time a monitor reports,
 * optionally looping. Only alpha changes; the image's RGB stays as it was. Awake sets the start
 * colour before subscribing, so the first pulse starts from a known state.
 */
using System;
using System.Collections;
using ModulePresentationV2;
using UnityEngine;
using UnityEngine.UI;

namespace Cars.UI
{
    public class PulseColorOnMonitorReportedBehaviour : MonoBehaviour
    {
        [SerializeField]
        private AbstractMonitorBehaviour _monitor;

        [SerializeField]
        private Image _image;

        [SerializeField]
        private Color _fromColor;

        [SerializeField]
        private Color _toColor;

        [SerializeField]
        private float _time;

        [SerializeField]
        private bool _repeat;

        private Coroutine _pulse;

        private void Awake()
        {
            _image.color = _fromColor;
            _monitor.Reported += _monitor_Reported;
        }

        /// <summary>
        /// A new report stops the running pulse and restarts it from the beginning, so alpha jumps
        /// back to the from-alpha instead of blending from its current value.
        /// </summary>
        private void _monitor_Reported(object sender, EventArgs e)
        {
            if (_pulse != null)
            {
                StopCoroutine(_pulse);
            }

            _pulse = StartCoroutine(PulseColor());
        }

        private IEnumerator PulseColor()
        {
            // t advances by the frame time divided by _time, so each half takes about _time
            // seconds. For example, with _time 0.5 at 60 fps, t grows by about 0.033 per frame,
            // which is roughly 30 frames per half. If _time is 0, the division gives infinity and
            // each half ends after one frame.
            for (float t = 0; t < 1; t += Time.deltaTime / _time)
            {
                float newAlpha = Mathf.Lerp(_fromColor.a, _toColor.a, t);
                Color newColor = _image.color;
                newColor.a = newAlpha;
                _image.color = newColor;
                yield return null;
            }

            for (float t = 0; t < 1; t += Time.deltaTime / _time)
            {
                float newAlpha = Mathf.Lerp(_toColor.a, _fromColor.a, t);
                Color newColor = _image.color;
                newColor.a = newAlpha;
                _image.color = newColor;
                yield return null;
            }

            if (_repeat)
            {
                // The loop starts a fresh coroutine and stores it, so a later report can still
                // stop the current cycle.
                _pulse = StartCoroutine(PulseColor());
            }
        }

        private void OnDestroy()
        {
            StopCoroutine(PulseColor());

            // Destroyed components compare equal to null in Unity, so the reset runs only while
            // the image exists.
            if (_image != null)
            {
                _image.color = _fromColor;
            }

            if (_monitor != null)
            {
                _monitor.Reported -= _monitor_Reported;
            }
        }
    }
}
