using System;
using System.IO;
using System.Xml.Serialization;
using GALMENIX;

namespace NaturalReaderModel
{
    /// <summary>
    /// Keeps each manager's list as an XML file in the user's data folder that ClsUtils builds,
    /// so what one run saves the next run reads.
    /// </summary>
    internal static class ModelFile
    {
        internal static string PathOf(string fileName)
        {
            return ClsUtils.sharedInstance.getNRPath() + fileName;
        }

        /// <summary>A missing or unreadable file reads as a new, empty T.</summary>
        internal static T Load<T>(string fileName) where T : new()
        {
            try
            {
                string path = PathOf(fileName);
                if (File.Exists(path))
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
            }
            return new T();
        }

        internal static void Save<T>(string fileName, T value)
        {
            using (FileStream stream = File.Create(PathOf(fileName)))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, value);
            }
        }
    }
}
