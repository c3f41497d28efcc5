/*
 * Convert performs no conversion: it calls Callback(false) synchronously before returning.
 * FileType numbers Ogg 0 and Mp3 1, and Id3Info wraps one string, arts.
 */
using System;
using System.Media;
using GALMENIX;

namespace GALMENIX
{
public class ClsAudioConvert
{
    internal static void Convert(string srcFile, 
        string tagFile, ClsAudioConvert.FileType tagType, short Kbps, Id3Info id3, Action<bool?> Callback)
	{
        Callback(false);
	}

    public enum FileType : int
    {
        Ogg = 0,
        Mp3 = 1,
    } 

    public struct Id3Info
    {
        string _arts;

        public Id3Info(string aarts)
        {
            this._arts = aarts;
        }
        internal string arts
        {
            get { return _arts; }
            set { _arts = value; }
        }
    }
}
}
