namespace Cars.UI.DriveScene
{
    /// <summary>
    /// Values run 0 to 2; the trailing comma after Performance adds no member.
    /// </summary>
    public enum DriveState
    {
        FreeDrive, // not in a race.
        Racing, // making your way around the track.
        Performance, // In "Stunt Run" mode
    }
}
