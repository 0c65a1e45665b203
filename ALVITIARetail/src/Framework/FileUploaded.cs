using System;
using System.IO;
using ALVITIA.Framework;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{

    /// <summary>File which was successfully uploaded.</summary>
    public sealed class FileUploaded
    {
        private readonly Wrapper _wrapper;
        private readonly QueueBaseHandler _service;
        
        public readonly string FullPath;


        /// <summary>Initialises a new instance of the <see cref="FileUploaded" /> class.</summary>
        /// <param name="full_path">full path and filename</param>
        public FileUploaded(Wrapper wrapper, QueueBaseHandler service, string full_path)
        {
            _wrapper  = wrapper;
            _service  = service;
            FullPath = full_path;
        }


        /// <summary>Gets the timestamp for work-offline.</summary>
        /// <returns></returns>
        public UnixTimestamp GetTimestamp()
        {
            try
            {
                return UnixTimestamp.FromDateTime(File.GetLastWriteTimeUtc(FullPath));
            }
            catch (Exception)
            {
                return UnixTimestamp.Epoch;
            }
        }
    }
}
