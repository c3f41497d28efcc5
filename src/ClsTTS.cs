/*
 * Wraps a TTSClass.clsTTS engine for the application and relays its events. The constructor loads
 * the voice list into vitem and subscribes to the engine's end, highlight and start events, which
 * reach callers through settable Action delegates. Each speaking method first runs the text
 * through PEManager word replacement. It then resolves a voice key from vitem by speaker index,
 * normalizes the text and hands it to the engine. The three-argument BeginSpeak also stores the
 * original text, the replaced text and the replacement positions. voicehighlightsub uses these to
 * map highlight ranges in the spoken text back onto the original. The BeginSpeak and Speak
 * overloads catch exceptions and only print their message to debug output.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using ClassLibraryString;
using NaturalReaderModel;
using System.Text;
using System.Windows.Forms;
using TTSClass;

namespace GALMENIX
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ClsTTS
	{
		/// <summary>
		/// Reads the delegate into a local once, so the null check and the call use the same value
		/// even if VoiceEnd is reassigned in between.
		/// </summary>
		internal virtual void voiceendsub(bool isAuto)
		{
			var handler = VoiceEnd;
			if (handler != null) handler.Invoke(isAuto);
		}

		/// <summary>
		/// Turns a highlight range reported for the replaced text (newtxt) into a range in the
		/// original text, using the positions stored in pos.
		/// </summary>
		internal virtual void voicehighlightsub(int startpos, int length)
		{
			var handler = VoiceHighLight;
			if (handler == null) return ;
			try
			{
				// Substring throws when the range falls outside newtxt, and the empty catch then
				// drops the highlight, so out-of-range events never reach the handler.
				var txt = newtxt.Substring(startpos, length);

				// With no replacements, both texts line up and the range is passed through
				// unchanged.
				if (pos.Count==0)
				{
					handler.Invoke(startpos, length);
				}
				else
				{
					var found = false;
					foreach (var p in pos)
					{
						// A range lying wholly inside a replacement word highlights the whole
						// source word. Example: replaceWord of length 6 at replacePos 10, startpos
						// 10, length 2; 12 <= 16, so the handler gets (sourcePos,
						// sourceWord.Length).
						if (startpos >= p.replacePos && startpos + length <= p.replacePos + p.replaceWord.Length)
						{
							handler.Invoke(p.sourcePos, p.sourceWord.Length);
							found = true;
							break;
						}
					}
					if (!found)
					{
						// Otherwise every replacement ending at or before startpos shifts the
						// position by its length difference. Example: a 5-character source
						// replaced by 6 characters at position 0, startpos 7; 7 >= 6 gives shift
						// 1, so the handler gets 6.
						int shift = 0;
						foreach (NaturalReaderModel.PEManager.ReplacePosition p in pos)
						{
							if (startpos >= p.replacePos + p.replaceWord.Length) shift += p.replaceWord.Length - p.sourceWord.Length;
						}
						handler.Invoke(startpos - shift, length);
					}
				}


			}
			catch (Exception)
			{
			}

		}

		/// <summary>
		/// Normalizes the text through ClsString, then round-trips it through UTF-8, which turns
		/// lone surrogates into U+FFFD. Each CR and each LF becomes one space, so "\r\n" becomes
		/// two spaces.
		/// </summary>
		internal virtual string normolize(string sen)
		{
			string w = ClassLibraryString.ClsString.SharedInstance().getNormalizeStr(sen);
			byte[] utf8 = System.Text.Encoding.UTF8.GetBytes(w);
			string roundTrip = System.Text.Encoding.UTF8.GetString(utf8);
			var n = roundTrip.Replace("\r", " ");
			n = n.Replace("\n", " ");
			return n;
		}

		/// <summary>
		/// Reads two hex digits per byte and ignores a trailing odd digit. For example, "0aFF"
		/// gives {0x0A, 0xFF}; a non-hex pair makes Convert.ToByte throw FormatException.
		/// </summary>
		public virtual byte[] HexStringToBytes(string hexString)
		{
			var bytes = new byte[hexString.Length / 2];
			int i =0;
			for (; i < bytes.Length; i++)
			{
				string b = hexString.Substring(i * 2, 2);
				bytes[i] = System.Convert.ToByte(b, 16);
			}

			return bytes;
		}

		internal virtual void voicestartsub()
		{
		}

		private int _ti = 0;

		internal virtual int ti
		{
			get {
				return _ti;
			}
			set {
				_ti = value;
			}
		}

		private List<TTSClass.clsTTS.VoiceItem> _vitem;

		internal virtual List<TTSClass.clsTTS.VoiceItem> vitem
		{
			get {
				return _vitem;
			}
			set {
				_vitem = value;
			}
		}

		/// <summary>
		/// Starts empty so the Count check in voicehighlightsub works before any BeginSpeak has
		/// run.
		/// </summary>
		private List<NaturalReaderModel.PEManager.ReplacePosition> _pos = new List<NaturalReaderModel.PEManager.ReplacePosition>();

		internal virtual List<NaturalReaderModel.PEManager.ReplacePosition> pos
		{
			get {
				return _pos;
			}
			set {
				_pos = value;
			}
		}

		private int _posindex = 0;

		internal virtual int posindex
		{
			get {
				return _posindex;
			}
			set {
				_posindex = value;
			}
		}

		private int _g_Pianyi = 0;

		internal virtual int g_Pianyi
		{
			get {
				return _g_Pianyi;
			}
			set {
				_g_Pianyi = value;
			}
		}

		private string _oldtxt = "";

		internal virtual string oldtxt
		{
			get {
				return _oldtxt;
			}
			set {
				_oldtxt = value;
			}
		}

		/// <summary>
		/// Holds the replaced text before normalization; highlight ranges are checked against it.
		/// </summary>
		private string _newtxt = "";

		internal virtual string newtxt
		{
			get {
				return _newtxt;
			}
			set {
				_newtxt = value;
			}
		}

		/// <summary>
		/// All fields except the token are readonly and set only by the constructor. Being a
		/// struct, setting _spToken changes only that copy.
		/// </summary>
		public struct Voice
		{
			internal readonly string id;
			internal readonly string description;
			internal readonly string name;
			internal readonly string shortshowname;
			internal readonly string fullshowname;
			internal readonly string showname;
			internal readonly string vendor;
			internal readonly string age;
			internal readonly string gender;
			internal readonly string language;
			internal readonly bool? isnetvoice;
			internal readonly int? key;
			private SpeechLib.SpObjectToken spToken;

			internal SpeechLib.SpObjectToken _spToken
			{
				get {
					return spToken;
				}
				set {
					spToken = value;
				}
			}



			public Voice(string aid, string adescription, string aname, string ashortshowname, string afullshowname, string ashowname, string avendor, string aage, string agender, string alanguage, bool? aisnetvoice, int? akey, SpeechLib.SpObjectToken a_spToken)
			{
				id = aid;
				description = adescription;
				name = aname;
				shortshowname = ashortshowname;
				fullshowname = afullshowname;
				showname = ashowname;
				vendor = avendor;
				age = aage;
				gender = agender;
				language = alanguage;
				isnetvoice = aisnetvoice;
				key = akey;

				spToken = a_spToken;

			}
		}
		public enum Status
		{
			Speaking=0,
			Pausing=1,
			Loading=2,
			Ready=3
		}

		internal virtual Action VoiceStart 
		{
			get {
				return _voiceStart;
			}
			set {
				_voiceStart = value;
			}
		}
		private	Action _voiceStart;

		internal virtual Action<bool> VoiceEnd
		{
			get {
				return _voiceEnd;
			}
			set {
				_voiceEnd = value;
			}
		}
		private	Action<bool> _voiceEnd;

		internal virtual Action VoiceChange
		{
			get {
				return _voiceChange;
			}
			set {
				_voiceChange = value;
			}
		}
		private	Action _voiceChange;

		internal virtual Action VoicePause
		{
			get {
				return _voicePause;
			}
			set {
				_voicePause = value;
			}
		}
		private	Action _voicePause;

		internal virtual Action VoiceResume
		{
			get {
				return _voiceResume;
			}
			set {
				_voiceResume = value;
			}
		}
		private	Action _voiceResume;

		/// <summary>
		/// Receives start and length already mapped to the original text by voicehighlightsub.
		/// </summary>
		internal virtual Action<int, int> VoiceHighLight
		{
			get {
				return _voiceHighLight;
			}
			set {
				_voiceHighLight = value;
			}
		}
		private	Action<int, int> _voiceHighLight;

		internal virtual Action VoicePrepare
		{
			get {
				return _voicePrepare;
			}
			set {
				_voicePrepare = value;
			}
		}
		private	Action _voicePrepare;



		internal virtual TTSClass.clsTTS oVoice
		{
			get {
				return _oVoice;
			}
			set {
				_oVoice = value;
			}
		}
		private	TTSClass.clsTTS _oVoice;

		internal ClsTTS()
		{
			oVoice = new clsTTS();


			// An engine that returns null yields an empty list, so later index lookups run against
			// an empty vitem rather than null.
			vitem = oVoice.Voices(true, 1)?.ToList() ?? new List<clsTTS.VoiceItem>();
			oVoice.VoiceEnd += voiceendsub;
			oVoice.VoiceHighLight += voicehighlightsub;

			// The engine's start event goes to voicestartsub, which does nothing, so VoiceStart is
			// not raised from here.
			oVoice.VoiceStart += voicestartsub;
		}

		/// <summary>
		/// Speaks to a file. pos, oldtxt and newtxt are not updated here, so highlights are still
		/// mapped against the texts from the last three-argument BeginSpeak.
		/// </summary>
		internal virtual void BeginSpeak(string txt, int speaker, int rate, string filname, TTSFormatType format)
		{
			try
			{
				txt = PEManager.SharedInstance().replacePEditorWord(txt);
				// XML markup in the text is enabled only for the Pro and Ultimate editions.
				if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Pro || ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Ultimate)
				{
					oVoice.IsSupportXml = true;
				}
				else
				{
					oVoice.IsSupportXml = false;
				}
				// The returned list is discarded; the speaker index is resolved against vitem as
				// loaded in the constructor.
				oVoice.Voices(true);
				int key = ClsUtils.sharedInstance.GetVoiceKeyByIndex(vitem, speaker);
				oVoice.BeginSpeak(normolize(txt), key, rate, filname, convertFormat(format));

			}
			catch (Exception ex)
			{
				Debug.Print(ex.Message);
			}
		}

		internal virtual void BeginSpeak(string txt, int speaker, int rate)
		{
			try
			{
				oldtxt = txt;
				string w = PEManager.SharedInstance().replacePEditorWord(txt);
				newtxt = w;

				// Positions are computed from the original text by a separate call, alongside the
				// word replacement above.
				pos = PEManager.SharedInstance().replacePEditorSentence(oldtxt);


				if (ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Pro || ClsUtils.sharedInstance.GetVersion(SettingsRepository.sharedInstance.SN) == ClsUtils.Version.Ultimate)
				{
					oVoice.IsSupportXml = true;
				}
				else
				{
					oVoice.IsSupportXml = false;
				}
				oVoice.Voices(true);
				int key = ClsUtils.sharedInstance.GetVoiceKeyByIndex(vitem, speaker);
				// Processes pending UI messages before the engine starts.
				System.Windows.Forms.Application.DoEvents();
				// Speaks aloud with no output file and a fixed format string.
				oVoice.BeginSpeak(normolize(w), key, rate, null, "SAFT22kHz16BitMono");

			}
			catch (Exception ex)
			{
				Debug.Print(ex.Message);
			}
		}

		/// <summary>
		/// The format argument is ignored; the result is always the AudioFormat setting.
		/// </summary>
		internal virtual string convertFormat(TTSFormatType format)
		{
			return SettingsRepository.sharedInstance.AudioFormat;
		}

		public struct TTSFormatType
		{
			private string _fileFormat;
			internal string fileFormat
			{
				get {
					return _fileFormat;
				}
				set {
					_fileFormat = value;
				}
			}
			private short? _sample;
			internal short? sample
			{
				get {
					return _sample;
				}
				set {
					_sample = value;
				}
			}
			private short? _channels;
			internal short? channels
			{
				get {
					return _channels;
				}
				set {
					_channels = value;
				}
			}
			private short? _bit;
			internal short? bit
			{
				get {
					return _bit;
				}
				set {
					_bit = value;
				}
			}
			private short? _kbps;
			internal short? Kbps
			{
				get {
					return _kbps;
				}
				set {
					_kbps = value;
				}
			}

			public TTSFormatType(string afileFormat, short? asample, short? achannels, short? abit, short? aKbps)
			{
				_fileFormat = afileFormat;
				_sample = asample;
				_channels = achannels;
				_bit = abit;
				_kbps = aKbps;
			}
		}

		/// <summary>
		/// Unlike BeginSpeak, this does not set IsSupportXml, so the engine keeps whatever value
		/// was last set.
		/// </summary>
		internal virtual void Speak(string txt, int speaker, int rate, string filname, TTSFormatType format)
		{
			try
			{
				txt = PEManager.SharedInstance().replacePEditorWord(txt);
				oVoice.Voices(true);
				int key = ClsUtils.sharedInstance.GetVoiceKeyByIndex(vitem, speaker);
				System.Windows.Forms.Application.DoEvents();
				oVoice.BeginSpeak(normolize(txt), key, rate, filname, convertFormat(format));

			}
			catch (Exception ex)
			{
				Debug.Print(ex.Message);
			}
		}

		internal virtual void Speak(string txt, int speaker, int rate)
		{
			try
			{
				txt = PEManager.SharedInstance().replacePEditorWord(txt);
				oVoice.Voices(true);
				int key = ClsUtils.sharedInstance.GetVoiceKeyByIndex(vitem, speaker);
				// Calls the engine's Speak rather than BeginSpeak, with no file and no format.
				oVoice.Speak(normolize(txt), key, rate, null, null);
			}
			catch (Exception ex)
			{
				Debug.Print(ex.Message);
			}
		}

		internal virtual void Stop()
		{
			oVoice.EndSpeak();
		}

		internal virtual void Pause()
		{
			oVoice.PauseSpeak();
			// VoicePause must be assigned before Pause is called, since it is invoked without a
			// null check.
			VoicePause.Invoke();
		}

		internal virtual void Resume()
		{
			oVoice.ResumeSpeak();
			// VoiceResume must likewise be assigned before Resume is called.
			VoiceResume.Invoke();

		}

	}
}
