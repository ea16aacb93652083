/*
 * Cycles a renderer's shared material and a button image through a serialized color list each time
 * a monitor reports, starting both on the first color in Awake; _colors needs at least one entry.
 */
using UnityEngine;
using ModulePresentationV2;
using System;
using UnityEngine.UI;

public class ChangeMaterialColorOnReported : MonoBehaviour 
{
    [SerializeField]
    private AbstractMonitorBehaviour _monitor;
    [SerializeField]
    private Image _buttonImage;
    [SerializeField]
    private Renderer _renderer;
    [SerializeField]
    private Color[] _colors;

    private int _colorIndex;

    private void Awake()
    {
        _monitor.Reported += Monitor_Reported;
        // Changing sharedMaterial recolors every renderer that uses that material, not just this
        // one.
        _renderer.sharedMaterial.color = _colors[0];
        _buttonImage.color = _colors[0];
    }

    private void Monitor_Reported(object sender, EventArgs e)
    {
        _colorIndex++;
        // Wraps to the start, e.g. with 3 colors index 2 advances to 3 and returns to 0.
        if (_colorIndex >= _colors.Length)
        {
            _colorIndex = 0;
        }
        _renderer.sharedMaterial.color = _colors[_colorIndex];
        _buttonImage.color = _colors[_colorIndex];
    }

    private void OnDestroy()
    {
        if (_monitor != null)
        {
            _monitor.Reported -= Monitor_Reported;
        }
    }
}
