/*
 * Serializable release description: a file entry list that starts empty, plus version, required
 * version, release date and info strings.
 */
using System;
using System.Collections.Generic;

namespace BelroRia
{
    [Serializable()]
    public class ReleaseInfo
    {
        public List<BelroRia.FileItem> FileList = new List<BelroRia.FileItem>();

        public string Version { get; set; }

        public string RequiresVersion { get; set; }
        public string ReleaseDate { get; set; }
        public string Info { get; set; }
    }
}
