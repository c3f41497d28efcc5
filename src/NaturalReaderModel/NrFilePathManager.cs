using System.IO;

namespace NaturalReaderModel
{
    public static class NrFilePathManager
    {
        /// <summary>The system's folder for temporary files, without a closing separator.</summary>
        public static string tempDirectory()
        {
            return Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
