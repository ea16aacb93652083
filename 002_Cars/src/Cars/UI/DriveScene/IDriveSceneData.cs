/*
 * Read-write bundle of shared drive scene state: drive and GPS modes, the track data asset and the
 * race manager.
 */
using Cars.Racing;
using System.Diagnostics.CodeAnalysis;

namespace Cars.UI.DriveScene
{
	public interface IDriveSceneData
	{
        DriveState DriveSceneState { get; set; }

        GpsState GpsState { get; set; }

        TrackDataScriptableObject TrackData { get; set; }

        RaceManagerBehaviour RaceManager { get; set; }
	}
}
