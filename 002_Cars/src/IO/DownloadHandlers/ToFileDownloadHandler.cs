/*
 * Streams a UnityWebRequest download straight into a file instead of memory, counting bytes as
 * they arrive. The constructor creates the target directory and opens the file, truncating any
 * existing one. ReceiveData writes each chunk, and CompleteContent or Dispose closes the stream.
 */
namespace IO.DownloadHandlers
{
    using UnityEngine;
    using UnityEngine.Networking;
    using System.IO;

    public class ToFileDownloadHandler : DownloadHandlerScript
    {

        private long _received = 0;
        private long _prevDataLength;
        private FileStream _fileStream;
        private bool _canceled = false;

        public ToFileDownloadHandler( byte[] buffer, string filePath ) : base( buffer )
        {

            string directoryPath = Path.GetDirectoryName(filePath);
            if(Directory.Exists(directoryPath) == false)
            {
                Directory.CreateDirectory(directoryPath);
            }

            _fileStream = new FileStream( filePath, FileMode.Create, FileAccess.Write );
        }

        public long BytesReceived
        {
            get { return _received; }
        }

        protected override byte[] GetData()
        {
            // The downloaded bytes exist only in the file, so no in-memory data is offered.
            return null;
        }

        protected override bool ReceiveData( byte[] data, int dataLength )
        {
            if ( data == null || data.Length < 1 )
            {
                return false;
            }

            // Bytes are still counted after Cancel, and returning true keeps the transfer running;
            // only the file writes stop.
            _received += dataLength;

            if(!_canceled)
            {
                _fileStream.Write( data, 0, dataLength );
            }
            

            return true;
        }

        protected override float GetProgress()
        {
            // Reports the raw count of received bytes, not a fraction.
            return _received;
        }

        protected override void CompleteContent()
        {
            _fileStream.Close();
            _fileStream = null;
        }

        public override void Dispose()
        {
            if ( _fileStream != null )
            {
                _fileStream.Close();
                _fileStream = null;
            }
            base.Dispose();
        }

        public void Cancel()
        {
            _canceled = true;
            _fileStream.Close();
        }

    }
}
