/*
 * Splits English text into sentences with one OpenNLP maximum-entropy detector held in a static
 * field, which all callers and the Sd property share. initNLP must run first to load the model
 * file from the startup folder. After that, the Detect methods return sentences or their
 * positions, or an empty list when none are found.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OpenNLP.Tools.SentenceDetect;
using System.Windows.Forms;

namespace GALMENIX
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class ClsNLP
    {
        /// <summary>
        /// Stays null until initNLP runs, so calling either Detect method before then throws
        /// NullReferenceException.
        /// </summary>
        static OpenNLP.Tools.SentenceDetect.MaximumEntropySentenceDetector sd;

        //init NLP
        internal static void initNLP()
        {
            sd = new EnglishMaximumEntropySentenceDetector(Application.StartupPath + "\\EnglishSD.nbin");
        }

        //Detect sentence function
        //==========================================
        internal static List<string> DetectStrings(string str)
        {
            string[] ar = sd.SentenceDetect(str);
            if (ar is null || ar.Length == 0) return new List<string>();
            else return new List<string>(ar);
        }

        internal static List<int> DetectPos(string str)
        {

            int[] ar = sd.SentencePositionDetect(str);

            if (ar is null || ar.Length == 0) return new List<int>();
            else return new List<int>(ar);
        }

        // detect now sentence
        internal static System.Tuple<string, int, int> DetectCurrentPosSentence(string str, int pos)
        {
            return new Tuple<string, int, int>("", 0, 0);
        }

        public ClsNLP()
        {
        }

        internal static MaximumEntropySentenceDetector Sd { get => sd; set => sd = value; }
    }

}
