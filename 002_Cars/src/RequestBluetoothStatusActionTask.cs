/*
 * Requests the Bluetooth state from a blackboard provider and keeps running until the provider
 * reports either enabled or disabled, then ends. The _statusRequested flag allows one request per
 * run and lets only a reply to an outstanding request end the action.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;

[Category("Bluetooth Status Provider")]
public class RequestBluetoothStatusActionTask : ActionTask
{
    [RequiredField]
    public BBParameter<Cars.Connection.BluetoothStatusProviderContainerBehaviour> _bluetoothStatusProvider;

    private bool _statusRequested;

    protected override string OnInit()
    {
        return base.OnInit();
    }

    protected override void OnExecute()
    {
        // Subscribed on each run, since OnStop unsubscribes at the end of every run.
        _bluetoothStatusProvider.value.BluetoothEnabled += HandleBluetoothStatusReceived;
        _bluetoothStatusProvider.value.BluetoothDisabled += HandleBluetoothStatusReceived;
        if (!_statusRequested)
        {
            _statusRequested = true;
            _bluetoothStatusProvider.value.RequestBluetoothState();
        }
    }

    private void HandleBluetoothStatusReceived(object sender, EventArgs e)
    {
        // Either event ends the action; replies that arrive when no request is pending are
        // ignored.
        if (_statusRequested)
        {
            _statusRequested = false;
            EndAction();
        }
    }

    protected override void OnStop()
    {
        _statusRequested = false;
        // The null check lets the action stop even when the provider object is gone.
        if (_bluetoothStatusProvider.value != null)
        {
            _bluetoothStatusProvider.value.BluetoothEnabled -= HandleBluetoothStatusReceived;
            _bluetoothStatusProvider.value.BluetoothDisabled -= HandleBluetoothStatusReceived;
        }

        base.OnStop();
    }
}
