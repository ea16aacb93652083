/*
 * Seven GpsState values from Home to Acheivements; Home is the zero default, so an unset field
 * reads as Home.
 */
namespace Cars.UI.DriveScene
{
    public enum GpsState
    {
        Home,
        Racing,
        PitStop,
        ActorStudio,
        WatchWithMe,
        Settings,
        Acheivements
    }
}
