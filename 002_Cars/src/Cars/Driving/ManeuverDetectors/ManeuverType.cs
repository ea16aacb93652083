namespace Cars.Driving.ManeuverDetectors
{
    /// <summary>
    /// What a maneuver detector reports, one member per detector.
    /// </summary>
    public enum ManeuverType
    {
        LeftTurn,
        RightTurn,
        SharpTurn,
        StraightAway,
        Boost,
        HighSpeed,
        Reverse,
        Collision,
        UpsideDown,
        Inactivity
    }
}
