/*
 * One serializable release file entry: its URL and hash string.
 */
using System;

namespace BelroRia
{
    [Serializable()]
    public class FileItem
    {
        public string URL { get; set; }
        public string Hash { get; set; }
    }
}
