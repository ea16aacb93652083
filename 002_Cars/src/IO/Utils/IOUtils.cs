/*
 * MD5 helpers for files and byte arrays, plus a directory check. Hashes come out as uppercase
 * hexadecimal without separators. Comparisons lowercase both sides, so the expected hash may use
 * either case.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace IO.Utils
{
    public class IOUtils
    {
        public static bool CheckFileMD5(string path, string hashString)
        {
            string generatedMD5 = GenerateMD5HashString(path).ToLower();
            return hashString.ToLower() == generatedMD5;
        }

        public static string GenerateMD5HashString(string filename)
        {
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream stream = File.OpenRead(filename))
                {
                    // BitConverter yields byte pairs joined by dashes, such as 0A-FF; removing the
                    // dashes leaves 32 hex characters for an MD5 digest.
                    return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", String.Empty);
                }
            }
        }

        public static string GenerateMD5HashString(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", String.Empty);
            }
        }

        public static void CreateDirectoryIfNonExistent(string dir)
        {
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        public static bool FileExistsMD5Check(string fullFilePath, string md5Hash)
        {
            // Short-circuits, so the file is only opened and hashed once its directory and the
            // file itself exist.
            return Directory.Exists(Path.GetDirectoryName(fullFilePath)) &&
                    File.Exists(fullFilePath) &&
                    CheckFileMD5(fullFilePath, md5Hash);
        }
    }
}
