/*
 * Three path kinds; TemporaryCachePath is zero, so the order differs from DataLocation.
 */
namespace IO
{
    public enum DataPath
    {
        TemporaryCachePath,
        StreamingAssetsPath,
        PersistentDataPath
    }
}
