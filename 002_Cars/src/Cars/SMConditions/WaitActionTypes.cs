namespace Cars.SMConditions
{
    /// <summary>
    /// What a wait action waits for.
    /// </summary>
    public enum WaitActionTypes
    {
        WaitForEndOfFrame,
        WaitForFixedUpdate,
        WaitForSeconds,
        WaitForSecondsRealTime
    }
}
