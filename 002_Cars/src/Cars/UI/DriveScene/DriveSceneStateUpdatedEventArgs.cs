/*
 * Carries the new DriveState when DriveSceneStateUpdated is raised.
 */
using System;

namespace Cars.UI.DriveScene
{
    public class DriveSceneStateUpdatedEventArgs : EventArgs
    {
        public DriveState DriveState { get; set; }
    }
}
