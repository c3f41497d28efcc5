/*
 * Holds the application's reading, display and filter settings in memory. Each one is a private
 * field with a default and an internal virtual property that stores whatever it is given, with no
 * checks and no change notice. The class derives from ClsConfigBase, so the static XML helpers
 * there are in reach, but nothing in this class loads or saves these values.
 */
namespace GALMENIX
{
public class ClsAppConfig : ClsConfigBase
{
    /// <summary>
    /// Font and VoiceRate start null rather than empty.
    /// </summary>
    private string _font;
    private string _voiceRate;
    /// <summary>
    /// Nullable, so an unset voice (null) can be told apart from voice index 0.
    /// </summary>
    private int? _voiceIndex;
    /// <summary>
    /// These three integers are stored as given, and no range is enforced.
    /// </summary>
    private int strReadBy = 0;
    private int simplycontrol = 2;
    private int optioncontrol = 0;
    /// <summary>
    /// Both start null, a third state distinct from false.
    /// </summary>
    private bool? isReading;
    private bool? isCanChangeVoiceSet;
    /// <summary>
    /// A format name kept as text; setting _format does not check it against any list.
    /// </summary>
    private string format = "SAFT48kHz16BitStereo";
    private int MP3Ogg = 8;

    /// <summary>
    /// Every ignore option starts enabled.
    /// </summary>
    private bool isIgnoreAllCapitalWordsBtn = true;
    private bool isIgnoreFirstCapitalWordsBtn = true;
    private bool isIgnoreInternetAddressesBtn = true;
    private bool isIgnoreHtmlTagsBtn = true;
    private bool isIgnoreHyphenatedWordsBtn = true;
    private bool isIgnoreMixedCapsWordsBtn = true;
    private bool isIgnoreMixedDigitWordsBtn = true;
    private bool isIgnoreFileNamesBtn = true;
    private bool isIgnoreRepeatWords = true;

    /// <summary>
    /// Every check option also starts enabled.
    /// </summary>
    private bool ChkLetter = true;
    private bool ChkWord = true;
    private bool ChkSentence = true;
    private bool ChkWordbar = true;
    private bool ChkExcelbar = true;
    private bool ChkPPTbar = true;
    private bool ChkOutlookbar = true;
    private bool chkIEHighlight = true;
    private bool ChkFireFoxBar = true;

    
    /// <summary>
    /// The font is described by separate name, style, effect flags and a float size, not by a
    /// single font object.
    /// </summary>
    private string strFontName = "Times New Roman";
    private string strFontStyle = "Normal";
    private bool isFontBold = false;
    private bool isFontItalic = false;
    private bool isFontStrikethru = false;
    private bool isFontUnderline = false;
    private bool isMoreHotKey = false;
    private float strFontSize = 8.00f;
    
    #region  读取参数

    #region 语音速度
    internal virtual string Font
    {
        get
        {
            return (_font);
        }
        set
        {
            _font = value;
        }
    }

    internal virtual string VoiceRate
    {
        get
        {
            return (_voiceRate);
        }
        set
        {
            _voiceRate = value;
        }
    }

    internal virtual int? VoiceIndex
    {
        get
        {
            return (_voiceIndex);
        }
        set
        {
            _voiceIndex = value;
        }
    }
    #endregion

    #region 状态
    /// <summary>
    /// Here the property carries the underscore and the field does not, the reverse of Font,
    /// VoiceRate and VoiceIndex. Every property from here to the end of the class follows this
    /// reversed pattern.
    /// </summary>
    internal virtual bool? _isReading
    {
        get
        {
            return (isReading);
        }
        set
        {
            isReading = value;
        }
    }

    internal virtual bool? _isCanChangeVoiceSet
    {
        get
        {
            return (isCanChangeVoiceSet);
        }
        set
        {
            isCanChangeVoiceSet = value;
        }
    }
    #endregion

    /// <summary>
    /// Overriding one of these virtual properties in a subclass only affects access through the
    /// property. The private field itself is still what the defaults initialize.
    /// </summary>
    internal virtual int _strReadBy { get { return (strReadBy); } set { strReadBy = value; } }
    internal virtual int _simplycontrol { get { return (simplycontrol); } set { simplycontrol = value; } }
    internal virtual int _optioncontrol { get { return (optioncontrol); } set { optioncontrol = value; } }
    /// <summary>
    /// The property is _format and the field is format, so inside this class the bare name format
    /// refers to the field.
    /// </summary>
    internal virtual string _format { get { return (format); } set { format = value; } }
    internal virtual int _MP3Ogg { get { return (MP3Ogg); } set { MP3Ogg = value; } }

    /// <summary>
    /// The property names keep the Btn suffix of their fields, except _isIgnoreRepeatWords.
    /// </summary>
    internal virtual bool _isIgnoreAllCapitalWordsBtn { get { return (isIgnoreAllCapitalWordsBtn); } set { isIgnoreAllCapitalWordsBtn = value; } }
    internal virtual bool _isIgnoreFirstCapitalWordsBtn { get { return (isIgnoreFirstCapitalWordsBtn); } set { isIgnoreFirstCapitalWordsBtn = value; } }
    internal virtual bool _isIgnoreInternetAddressesBtn { get { return (isIgnoreInternetAddressesBtn); } set { isIgnoreInternetAddressesBtn = value; } }
    internal virtual bool _isIgnoreHtmlTagsBtn { get { return (isIgnoreHtmlTagsBtn); } set { isIgnoreHtmlTagsBtn = value; } }
    internal virtual bool _isIgnoreHyphenatedWordsBtn { get { return (isIgnoreHyphenatedWordsBtn); } set { isIgnoreHyphenatedWordsBtn = value; } }
    internal virtual bool _isIgnoreMixedCapsWordsBtn { get { return (isIgnoreMixedCapsWordsBtn); } set { isIgnoreMixedCapsWordsBtn = value; } }
    internal virtual bool _isIgnoreMixedDigitWordsBtn { get { return (isIgnoreMixedDigitWordsBtn); } set { isIgnoreMixedDigitWordsBtn = value; } }
    internal virtual bool _isIgnoreFileNamesBtn { get { return (isIgnoreFileNamesBtn); } set { isIgnoreFileNamesBtn = value; } }
    internal virtual bool _isIgnoreRepeatWords { get { return (isIgnoreRepeatWords); } set { isIgnoreRepeatWords = value; } }

    
    /// <summary>
    /// _chkIEHighlight begins with a lower-case letter, unlike the other Chk properties, so
    /// case-sensitive searches must match it exactly.
    /// </summary>
    internal virtual bool _ChkLetter { get { return (ChkLetter); } set { ChkLetter = value; } }
    internal virtual bool _ChkWord { get { return (ChkWord); } set { ChkWord = value; } }
    internal virtual bool _ChkSentence { get { return (ChkSentence); } set { ChkSentence = value; } }
    internal virtual bool _ChkWordbar { get { return (ChkWordbar); } set { ChkWordbar = value; } }
    internal virtual bool _ChkExcelbar { get { return (ChkExcelbar); } set { ChkExcelbar = value; } }
    internal virtual bool _ChkPPTbar { get { return (ChkPPTbar); } set { ChkPPTbar = value; } }
    internal virtual bool _ChkOutlookbar { get { return (ChkOutlookbar); } set { ChkOutlookbar = value; } }
    internal virtual bool _chkIEHighlight { get { return (chkIEHighlight); } set { chkIEHighlight = value; } }
    internal virtual bool _ChkFireFoxBar { get { return (ChkFireFoxBar); } set { ChkFireFoxBar = value; } }

    internal virtual string _strFontName { get { return (strFontName); } set { strFontName = value; } }
    internal virtual string _strFontStyle { get { return (strFontStyle); } set { strFontStyle = value; } }
    internal virtual bool _isFontBold { get { return (isFontBold); } set { isFontBold = value; } }
    internal virtual bool _isFontItalic { get { return (isFontItalic); } set { isFontItalic = value; } }
    internal virtual bool _isFontStrikethru { get { return (isFontStrikethru); } set { isFontStrikethru = value; } }
    internal virtual bool _isFontUnderline { get { return (isFontUnderline); } set { isFontUnderline = value; } }
    internal virtual bool _isMoreHotKey { get { return (isMoreHotKey); } set { isMoreHotKey = value; } }
    /// <summary>
    /// A float, so fractional sizes such as 10.5 are kept; the default is 8.
    /// </summary>
    internal virtual float _strFontSize { get { return (strFontSize); } set { strFontSize = value; } }
    #endregion
}
}
