/*
 * Saves and loads one value of type T as a binary file at a fixed path, using the serializer
 * created in the constructor.
 */
using System.IO;
using WelvaFen;

namespace Cars.Studio
{
    public class DataSerializer<T> where T : new()
    {
        private string _filename;
        private string _path;
        private string _pathAndFilename;
        private BinarySerializer _serializer;

        public DataSerializer(string path, string filename)
        {
            _filename = filename;
            _path = path;
            _pathAndFilename = Path.Combine(_path, _filename);
            _serializer = new BinarySerializer();
        }

        public void SerializeData(T data)
        {
            var serializedData = _serializer.Serialize(data);
            WriteData(serializedData);
        }

        public T DeserializeData()
        {
            return _serializer.Deserialize<T>(LoadData());
        }

        private void WriteData(byte[] data)
        {
            // Creates the folder on first write, so callers needn't prepare it.
            if (!Directory.Exists(_path))
            {
                Directory.CreateDirectory(_path);
            }

            File.WriteAllBytes(_pathAndFilename, data);
        }

        private byte[] LoadData()
        {
            if (File.Exists(_pathAndFilename))
            {
                return File.ReadAllBytes(_pathAndFilename);
            }
            else
            {
                // With no file yet, a default T is written and then read back, so the first load
                // also creates the file.
                SerializeData(new T());
                return File.ReadAllBytes(_pathAndFilename);
            }
        }
    }
}
