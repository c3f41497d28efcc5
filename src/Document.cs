/*
 * Holds a document's path, name, update time and format, plus an optional start position and
 * length that no constructor sets; CreateDocument stamps the current time when the update time is
 * empty.
 */
using Swift;
using System;
using System.IO;
using System.Runtime.InteropServices;


namespace GALMENIX
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Document
    {

        public Document(string path, string name, string updatetime)
        {
            Path = path;
            Name = name;
            UpdateTime = updatetime;
            FileInfo file = new FileInfo(path);
            // Extension keeps the leading dot, so report.PDF gives .PDF before lowercaseString is
            // applied.
            Format = file.Extension.lowercaseString();

        }
        public Document()
        {
            Path = "";
            Name = "";
            UpdateTime = "";
            Format = "";
        }
        public static Document CreateDocument(string path, string name, string updatetime)
        {
            // Only an empty string is replaced; a null update time passes through unchanged.
            if (updatetime == "")
                updatetime = DateTime.Now.ToString();
            return new Document(path, name, updatetime);

        }
        public virtual string Path { get; set; }
        public virtual string Name { get; set; }
        public virtual int? startpos { get; set; }
        public virtual int? length { get; set; }
        public virtual string Format { get; set; }
        public virtual string UpdateTime { get; set; }
    }
}
