/*
 * Turns toy box and Bluetooth monitor events into UnityEvents set up in the inspector, each gated
 * by a list of passive conditions. Awake takes the Bluetooth monitor, toy box adapter and toy
 * adapter singletons, subscribes, then asks the monitor for the current Bluetooth state. A ready
 * toy fires OnToyConnected at once. An accidental put-away instead starts a realtime timer, and
 * OnToyDisconnected fires only if, when that timer calls back, Bluetooth is still on and the toy
 * is not in a connected state. The Bluetooth state lives in a static field that all instances
 * share.
 */
using System;
using Cars.Connection;
using Cars.ToyAdapter;
using Cars.Utils;
using UnityEngine;
using Sytavan;
using UnityEngine.Events;

namespace Cars.Connection
{
public class ToyConnectionEvent : MonoBehaviour 
{
    private IBluetoothStateMonitor _bluetoothStateMonitor;
    private IToyBoxAdapter _toyBoxAdapter;
    private ILMQToyAdapter _toyAdapter;

    /// <summary>
    /// The minimum of zero keeps the timer delay non-negative in the inspector.
    /// </summary>
    [Range(0.0f, float.PositiveInfinity)]
    [SerializeField]
    private float _bluetoothDisconnectTimeoutSeconds = 0.0f;

    [SerializeField]
    private ConditionsV2.AbstractPassiveConditionBehaviour[] _eventFireConditions;

	/// <summary>
	/// False means every condition must be met; true means one met condition is enough.
	/// </summary>
	[SerializeField]
	private bool _fireIfAnyConditionIsMet;

    public bool ToyConnected
    {
        // Only the Handshook and ProtocolRevalidated states count as connected.
        get { return _toyAdapter.State == ToyState.Handshook || _toyAdapter.State == ToyState.ProtocolRevalidated; }
    }

    /// <summary>
    /// Static, so every instance reads and writes the same Bluetooth state.
    /// </summary>
    private static BluetoothState _state;
    public BluetoothState BluetoothState
    {
        get { return _state; }
        // Events fire only when the value changes, and this path does not consult the fire
        // conditions. The monitor handlers below write the field directly, so they skip this
        // change check.
        set
        {
            if (_state != value)
            {
                _state = value;

                if (_state == BluetoothState.Disabled)
                {
                    OnBluetoothDisabled.Invoke();
                }
                else
                {
                    OnBluetoothEnabled.Invoke();
                }
            }
        }
    }

    public UnityEvent OnToyConnected;
    public UnityEvent OnToyDisconnected;

    public UnityEvent OnBluetoothEnabled;
    public UnityEvent OnBluetoothDisabled;

    private Timer _blueToothTimer;

    public void RequestBluetoothState()
    {
        _bluetoothStateMonitor.RequestBluetoothState();
    }

    void Awake()
    {
        // The timer is built before subscribing, so an early put-away already has a timer to
        // start. BluetoothTimerExpired is given as its callback.
        _blueToothTimer = new Timer(this, _bluetoothDisconnectTimeoutSeconds, TimerType.Realtime, BluetoothTimerExpired);

        _bluetoothStateMonitor = SingletonBehaviour<BluetoothStatusProviderBehaviour>.Instance;
        _toyBoxAdapter = SingletonBehaviour<ToyBoxAdapterSingleton>.Instance;
        _toyAdapter = SingletonBehaviour<LMQToyAdapterBehaviour>.Instance;
     
        Subscribe();

        // The request comes after Subscribe, so a reply delivered through the monitor's enabled or
        // disabled events reaches the handlers.
        RequestBluetoothState();
    }

    void OnDestroy()
    {
        Unsubscribe();
    }

    /// <summary>
    /// Empty list gives true. Example with conditions [unmet, met]: in all mode, index 0 returns
    /// false. In any mode, index 0 sets returnValue false and index 1 returns true. In any mode
    /// with none met, the result is false.
    /// </summary>
    private bool CanFireEvent()
    {
        bool passiveConditionTest = true;
        bool returnValue = true;

        for (int i = 0; i < _eventFireConditions.Length; ++i)
        {
            bool equiv = _eventFireConditions[i].IsMet == passiveConditionTest;

            if (!equiv && !_fireIfAnyConditionIsMet)
            {
                return false;
            }
			else if (equiv && _fireIfAnyConditionIsMet)
			{
				return true;
			}
			else if (!equiv)
			{
				returnValue = false;
			}
        }

        return returnValue;
    }

    private void Subscribe()
    {
        _toyBoxAdapter.ToyPutAway += _toyBoxAdapter_ToyPutAway;
        _toyBoxAdapter.ToyReady += _toyBoxAdapter_ToyReady;

        _bluetoothStateMonitor.BluetoothEnabled += _bluetoothStateMonitor_BluetoothEnabled;
        _bluetoothStateMonitor.BluetoothDisabled += _bluetoothStateMonitor_BluetoothDisabled;
    }

    /// <summary>
    /// Null checks cover the case where Awake did not assign the fields.
    /// </summary>
    private void Unsubscribe()
    {
        if (_toyBoxAdapter != null)
        {
            _toyBoxAdapter.ToyPutAway -= _toyBoxAdapter_ToyPutAway;
            _toyBoxAdapter.ToyReady -= _toyBoxAdapter_ToyReady;
        }

        if (_bluetoothStateMonitor != null)
        {
            _bluetoothStateMonitor.BluetoothEnabled -= _bluetoothStateMonitor_BluetoothEnabled;
            _bluetoothStateMonitor.BluetoothDisabled -= _bluetoothStateMonitor_BluetoothDisabled;
        }
    }

    /// <summary>
    /// Suppressed while Bluetooth is off, so only the Bluetooth events report the loss in that
    /// case.
    /// </summary>
    void BluetoothTimerExpired()
    {
        if (_state == BluetoothState.Disabled)
        {
            return;
        }

        if (!ToyConnected)
        {
            if (CanFireEvent())
            {
                OnToyDisconnected.Invoke();
            }
        }
    }

    private void _toyBoxAdapter_ToyReady(object sender, ToyAdapterEventArgs e)
    {
        if (CanFireEvent())
        {
            OnToyConnected.Invoke();   
        }
    }

    /// <summary>
    /// Only an accidental put-away starts the timer; a deliberate one raises nothing here.
    /// </summary>
    private void _toyBoxAdapter_ToyPutAway(object sender, ToyPutAwayAdapterEventArgs e)
    {
        if (e.Accidental)
        {
            _blueToothTimer.Start();
        }
    }

    private void _bluetoothStateMonitor_BluetoothEnabled(object sender, EventArgs e)
    {
        _state = BluetoothState.Enabled;

        if (CanFireEvent())
        {
            OnBluetoothEnabled.Invoke();
        }
    }

    private void _bluetoothStateMonitor_BluetoothDisabled(object sender, EventArgs e)
    {
        _state = BluetoothState.Disabled;

        if (CanFireEvent())
        {
            OnBluetoothDisabled.Invoke();
        }
    }
}
}
