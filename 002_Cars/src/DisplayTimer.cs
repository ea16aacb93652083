/*
 * Counts elapsed time while running, adding Time.deltaTime each frame, and writes it to a Text as
 * minutes, seconds and hundredths. StartTimer and StopTimer only toggle the running flag, while
 * ClearTimer zeroes the total and redraws the text.
 */
#pragma warning disable 1591

using UnityEngine;
using UnityEngine.UI;

public class DisplayTimer : MonoBehaviour
{
    [SerializeField]
    private Text _displayText;

    private float _timer;
    private bool _running;

    public int DecaSeconds { get; protected set; }
    public int Seconds { get; protected set; }
    public int Minutes { get; protected set; }
    public float TotalTime {
        get {
            return _timer;
        }
    }
    public Text DisplayText
    {
        get{
            return _displayText;
        }
    }

    private void Start()
    {
        SetText(0);
    }

    public void StartTimer()
    {
        _running = true;
    }

    public void StopTimer()
    {
        _running = false;
    }

    public void ClearTimer()
    {
        _timer = 0;
        SetText(_timer);
    }

    public bool IsRunning()
    {
        return _running;
    }

    private void Update()
    {
        if (_running)
        {
            _timer += Time.deltaTime;
            SetText(_timer);
        }
    }

    public string GetText()
    {
        return _displayText.text;
    }

    /// <summary>
    /// Changes the total without redrawing; the text catches up on the next running frame or on
    /// ClearTimer.
    /// </summary>
    public void AddTime(float seconds)
    {
        _timer += seconds;
    }

    private void SetText(float time)
    {
        Minutes = Mathf.FloorToInt(time / 60);
        Seconds = Mathf.FloorToInt(time % 60);
        // Hundredths left after whole minutes and seconds: for 125.678 s, Minutes is 2, Seconds is
        // 5 and DecaSeconds is 12567 - 12000 - 500 = 67, shown as 02:05:67.
        DecaSeconds = (int)(time * 100) - (int)(Minutes * 6000) - (int)(Seconds * 100);
        _displayText.text = string.Format("{0:00}:{1:00}:{2:00}", Minutes, Seconds, DecaSeconds);
    }
}
