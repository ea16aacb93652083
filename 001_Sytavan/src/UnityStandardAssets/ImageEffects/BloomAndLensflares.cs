/*
 * Declares four option enums: lens flare style, tweak level, bloom mode and screen blend mode.
 */
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public enum LensflareStyle34
	{
		Ghosting,
		Anamorphic,
		Combined
	}

	public enum TweakMode34
	{
		Basic,
		Complex
	}
	
	public enum HDRBloomMode
	{
		Auto,
		On,
		Off
	}

	public enum BloomScreenBlendMode
	{
		Screen,
		Add
	}
}
