namespace Cars.PitStopPanic
{
    /// <summary>
    /// What a car in the pit needs. None marks a blank icon; the icon sprite lists are indexed by
    /// this value, None included.
    /// </summary>
    public enum RepairType
    {
        None,
        Battery,
        Gas,
        Gear,
        Oil,
        Tire
    }
}
