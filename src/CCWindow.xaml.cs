namespace GALMENIX
{
  using System;
  using System.Windows;
  using System.Windows.Controls;
  using System.Linq;
  using System.Windows.Input;



  using TTSClass;

  /// <summary>
  /// CCWindow.xaml 的交互逻辑
  /// </summary>
  public partial class CCWindow : Window
  {
    /// <summary>
    /// 控制命令插入方法的委托对象
    /// </summary>
    private Action<string, string> insertCCHandler;

    /// <summary>
    /// CCWindow 的构造函数
    /// </summary>
    public CCWindow()
    {
      // The lists are filled once, at construction, so each one has items and a default selection
      // before any insert button is used.
      this.InitializeComponent();
      fillSpeaker();
      fillSpeed();
      fillSilence();
      fillVolume();
    }

    /// <summary>
    /// 填充发音人下拉菜单
    /// </summary>
    internal virtual void fillSpeaker()
    {
      // The voice list comes from the installed TTS voices. If vitem is null, the speaker list
      // stays empty.
      ClsTTS t = new ClsTTS();
      if (t.vitem != null)
      foreach (TTSClass.clsTTS.VoiceItem item in t.vitem)
      {
        // The shown text is showname, but the value that goes into the tag is the voice's name.
        ItemObject iObj = new ItemObject(item.showname, item.name);
        this.speakerList.Items.Add(iObj);
      }
      this.speakerList.SelectedIndex = 0;
    }
    /// <summary>
    /// 填充语速下拉菜单
    /// </summary>
    internal virtual void fillSpeed()
    {
      // Range(-10, 21) gives the values -10 through 10, so index 10 is "0", the normal rate.
      foreach (int i in Enumerable.Range(-10, 21))
      {
        String showString = String.Format("{0}", i);
        // Display text and value are the same string here, so Name can go straight into the tag.
        ItemObject iObj = new ItemObject(showString, showString);
        this.speedList.Items.Add(iObj);
      }
      this.speedList.SelectedIndex = 10;
    }
    /// <summary>
    /// 填充停顿下拉菜单
    /// </summary>
    internal virtual void fillSilence()
    {
      // This gives 0, 500, … 5000 ms, eleven entries. Index 0 means no pause.
      for (int i = 0; i <= 5000; i += 500)
      {
        String showString = String.Format("{0}", i);
        ItemObject iObj = new ItemObject(showString, showString);
        this.silenceList.Items.Add(iObj);

      }
      this.silenceList.SelectedIndex = 0;
    }
    /// <summary>
    /// 填充音量下拉菜单
    /// </summary>
    internal virtual void fillVolume()
    {
      // This gives 10 to 100 in steps of 10. Index 0 selects the lowest volume, 10.
      for (int i = 10; i <= 100; i += 10)
      {
        String showString = String.Format("{0}", i);
        ItemObject iObj = new ItemObject(showString, showString);
        this.volumeList.Items.Add(iObj);
      }
      this.volumeList.SelectedIndex = 0;
    }
    /// <summary>
    /// 关闭对话框
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void btnClose_Click(Object sender, RoutedEventArgs e)
    {
      Close();
    }
    /// <summary>
    /// 发音人控制命令
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void speakerClick(Object sender, RoutedEventArgs e)
    {
      // The dialog never edits text itself. The owner must set insertCC, or every insert button
      // does nothing. With no voices installed the speaker list is empty and nothing is inserted.
      if (this.insertCC != null && this.speakerList.SelectedItem != null)
      {
        ItemObject io = (ItemObject)this.speakerList.SelectedItem;

        // Value holds the voice name from the TTS voice list.
        String sCmd = "<VOICE REQUIRED=\"NAME=" + io.Value + "\">";
        // The first argument names the kind of command. The second is the exact tag text to insert
        // at the caret.
        this.insertCC("speaker", sCmd);
      }
    }
    /// <summary>
    /// 语速控制命令
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void speedClick(Object sender, RoutedEventArgs e)
    {
      if (this.insertCC != null)
      {
        ItemObject io = (ItemObject)this.speedList.SelectedItem;
        String sCmd = "<rate speed=\"" + io.Name + "\" >";
        this.insertCC("speed", sCmd);
      }
    }
    /// <summary>
    /// 停顿控制命令
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void silenceClick(Object sender, RoutedEventArgs e)
    {
      if (this.insertCC != null)
      {
        ItemObject io = (ItemObject)this.silenceList.SelectedItem;
        String sCmd = "<silence msec=\"" + io.Name + "\"/>";
        this.insertCC("silence", sCmd);
      }
    }
    /// <summary>
    /// 音量控制命令
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void volumeClick(Object sender, RoutedEventArgs e)
    {
      if (this.insertCC != null)
      {
        ItemObject io = (ItemObject)this.volumeList.SelectedItem;
        String sCmd = "<volume level=\"" + io.Name + "\">";
        
        this.insertCC("volume", sCmd);
      }
    }
    /// <summary>
    /// 拼读控制命令
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void spellClick(Object sender, RoutedEventArgs e)
    {
      if (this.insertCC != null)
       this.insertCC("spell", "<spell>");
    }
    /// <summary>
    /// 控制命令插入方法的委托对象
    /// </summary>
    internal virtual Action<string,string> insertCC
    {
      get
      {
        return this.insertCCHandler;
      }
      set
      {
        this.insertCCHandler = value;
      }
    }
    /// <summary>
    /// speakerList事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void speakerList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
     
    }
    /// <summary>
    /// speedList事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void speedList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
     
    }
    /// <summary>
    /// silenceList事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void ComboBox_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      
    }
    /// <summary>
    /// volumeList事件方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void volumeList_SelectionChanged(Object sender, SelectionChangedEventArgs e)
    {
      
    }
    /// <summary>
    /// 控制对话框的拖动
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Grid_MouseDown(Object sender, MouseButtonEventArgs e)
    {
      // DragMove throws unless the left button is down, so other buttons must not reach it.
      if (e.LeftButton == MouseButtonState.Pressed)
        DragMove();
    }
  }
}
