/*
 * Raw byte storage with a Write method and a matching Read method.
 */
namespace IO.DataPersistence
{
    public interface IPersistentDataProvider
    {
        void Write(byte[] data);

        byte[] Read();
    }
}
