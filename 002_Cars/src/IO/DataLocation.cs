/*
 * Three storage locations for data; StreamingAssets is the zero default.
 */
namespace IO
{
    public enum DataLocation
    {
        StreamingAssets,
        DataPath,
        TemporaryCache
    }
}
