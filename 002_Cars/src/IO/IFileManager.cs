/*
 * Holds the current data path and moves or deletes files by path string.
 */
using System;

namespace IO
{
    public interface IFileManager
    {
        string CurrentDataPath { get; }

        void Move(String path);

        void Delete(String path);
    }
}
