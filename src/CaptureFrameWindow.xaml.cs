/*
 * Shows an overlay where the user drags a rectangle with the left mouse button while four mask
 * grids shade everything around it. On release, a control bar with a page-count combo appears next
 * to the selection. OK scales the rectangle to device pixels and passes it, with the page count,
 * to the owner's AutoCapture. The Owner must be a CaptureBarWindow, because Window_Loaded,
 * CloseWindow and btnOK_Click all cast to it. The mouse handlers share the catchstart and
 * catchfinished flags and the four margin fields.
 */
namespace GALMENIX
{
  using System;


  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;
  using System.Windows.Media;
  using Swift;

  /// <summary>
  /// CaptureFrameWindow.xaml 的交互逻辑
  /// </summary>
  public partial class CaptureFrameWindow : Window
  {
    /// <summary>
    /// The selection border and the control bar's size, used only to place the control bar in
    /// Window_MouseLeftButtonUp.
    /// </summary>
    internal readonly int SELECTGRIDBORDER = 5;
    internal readonly int CONTROLBARWIDTH = 260;
    internal readonly int CONTROLBARHEIGHT = 40; //20+20
    /// <summary>
    /// The page combo offers 1 to MAXPAGES pages. Item index i means i + 1 pages.
    /// </summary>
    internal readonly int MAXPAGES = 20;

    public CaptureFrameWindow()
    {
      this.InitializeComponent();
    }
    /// <summary>
    /// 鼠标点击的位置点
    /// </summary>
    internal virtual Point? downpoint { get; set; }
    /// <summary>
    /// 截图已完成
    /// </summary>
    internal virtual bool catchfinished { get; set; } = false;
    /// <summary>
    /// 已经开始截图方法
    /// </summary>
    internal virtual bool catchstart { get; set; } = false;
    /// <summary>
    /// 截屏对象。
    /// </summary>
    internal virtual System.Drawing.Bitmap originbmp { get; set; }
    /// <summary>
    /// 截取的区域，Rectangle类(非控件))
    /// </summary>
    internal virtual System.Drawing.Rectangle? catchrect { get; set; }
    /// <summary>
    /// margin属性的左坐标
    /// </summary>
    internal virtual double marginLeft { get; set; }
    /// <summary>
    /// margin属性的上坐标
    /// </summary>
    internal virtual double marginTop { get; set; } 
    /// <summary>
    /// margin属性的宽度
    /// </summary>
    internal virtual double marginWidth { get; set; } 
    /// <summary>
    /// margin属性的高度
    /// </summary>
    internal virtual double marginHeight { get; set; }
    /// <summary>
    /// 启动方法Window_Loaded
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Window_Loaded(Object sender, RoutedEventArgs e)
    {
      // Cleared first so the list holds exactly MAXPAGES entries, "1 Page" through "20 Pages", in
      // index order. btnOK_Click relies on that order.
      this.comboPage.Items.Clear();
      this.comboPage.Items.Add("1 Page");
      for (int i = 1; i < MAXPAGES; i++)
        this.comboPage.Items.Add((i + 1) + " Pages");
      this.comboPage.SelectedIndex = 0;
      // set the button hint Status
      CaptureBarWindow barWindow = (CaptureBarWindow)this.Owner;
      // IsChecked is a bool?, so a null state counts as unchecked and the hint stays hidden.
      if (barWindow.btnHint.IsChecked == true)
        this.cursorGrid.Visibility = Visibility.Visible;
      // init ui elements
      this.controlGrid.Visibility = Visibility.Hidden;
      this.selectGrid.Visibility = Visibility.Hidden;
      // With a zero-size rectangle the top strip has height 0 and the bottom strip covers the
      // whole window height, so the whole window is shaded before any drag.
      this.SetMaskRectangle(0, 0, 0, 0);
    }
    /// <summary>
    /// KeyDown方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Window_KeyDown(Object sender, KeyEventArgs e)
    {
      // Escape or Cancel aborts the capture the same way right-click and the Cancel button do.
      if (e.Key == Key.Escape || e.Key == Key.Cancel)
        CloseWindow();
    }
    /// <summary>
    /// MouseRightButtonDown方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Window_MouseRightButtonDown(Object sender, MouseButtonEventArgs e) => CloseWindow();
    /// <summary>
    /// 关闭窗口
    /// </summary>
    internal virtual void CloseWindow()
    {
      // The owner bar is shown again before this window closes.
      CaptureBarWindow barWindow = (CaptureBarWindow)this.Owner;
      barWindow.Show();
      this.Close();
    }
    /// <summary>
    /// 鼠标左键按下方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Window_MouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
    {
      // when finish reject event
      if (catchfinished)
        return;

      // Only the first press starts a selection. catchstart stays true until the button is
      // released.
      if (!this.catchstart)
      {
        this.selectGrid.Visibility = Visibility.Visible;
        this.catchstart = true;
        // GetPosition(null) gives coordinates relative to this window, the same space the Margin
        // values use.
        this.marginLeft = e.GetPosition(null).X;
        this.marginTop = e.GetPosition(null).Y;
        this.selectGrid.Width = 0;
        this.selectGrid.Height = 0;
        this.selectGrid.SetValue(MarginProperty, new Thickness(this.marginLeft, this.marginTop, 0, 0));

        // init the mask ui
        SetMaskRectangle(this.marginLeft, this.marginTop, 0, 0);
      }
    }
    /// <summary>
    /// 设置矩形
    /// </summary>
    /// <param name="posX"></param>
    /// <param name="posY"></param>
    /// <param name="width"></param>
    /// <param name="height"></param>
    internal virtual void SetMaskRectangle(double posX, double posY, double width, double height)
    {
      // Top strip above the selection, bottom strip below it, left and right strips beside it at
      // the selection's height. Example: posX 100, posY 50, size 200x80 in an 800x600 window gives
      // a top height of 50, a left strip 100 wide, a right strip starting at x 300 and 500 wide,
      // and a bottom strip starting at y 130 and 470 high.
      this.topGrid.SetValue(MarginProperty, new Thickness(0, 0, 0, 0));
      this.bottomGrid.SetValue(MarginProperty, new Thickness(0, posY + height, 0, 0));
      this.leftGrid.SetValue(MarginProperty, new Thickness(0, posY, 0, 0));
      this.rightGrid.SetValue(MarginProperty, new Thickness(posX + width, posY, 0, 0));

      this.topGrid.Width = this.Width;
      this.topGrid.Height = posY;

      this.bottomGrid.Width = this.Width;
      // Math.Max keeps the height at zero or above when the selection reaches past the window's
      // height.
      this.bottomGrid.Height = Math.Max(0, this.Height - (posY + height));

      this.leftGrid.Width = posX;
      this.leftGrid.Height = height;

      this.rightGrid.Width = this.Width - (posX + width);
      this.rightGrid.Height = height;
    }

    /// <summary>
    /// 取消按钮方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void btnCancel_Click(Object sender, RoutedEventArgs e) => CloseWindow();
    /// <summary>
    /// 截图按钮方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void btnOK_Click(Object sender, RoutedEventArgs e)
    {
      // 调整参数，一定要截到完整的内容
      CaptureBarWindow barWindow = (CaptureBarWindow)this.Owner;
      // M11 is the horizontal scale from device-independent units to pixels, e.g. 1.5 at 144 DPI.
      // It stays 1.0 if the lookup throws. At 1.5, a selection of (100,50,200,80) becomes
      // (150,75,300,120).
      double multiple = 1.0;
      try
      {
        multiple = PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow).CompositionTarget.TransformToDevice.M11;
      }
      catch (Exception) { }
      barWindow.RC = new Rect(this.marginLeft* multiple, this.marginTop* multiple, this.marginWidth* multiple, this.marginHeight* multiple);
      int pageCount = 1;
      // SelectedIndex -1 means no choice, so one page is captured.
      if (this.comboPage.SelectedIndex != -1)
        pageCount = this.comboPage.SelectedIndex + 1;
      barWindow.AutoCapture(pageCount);
      this.Close();
    }
    /// <summary>
    /// 鼠标移过方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Window_MouseMove(Object sender, MouseEventArgs e)
    {
      // when finish reject event
      if (catchfinished)
        return;

      if (this.catchstart)
      {
        // Size is measured from the press point. Dragging up or left gives negative values, which
        // are stored but never drawn, so the visible selection only grows right and down.
        this.marginWidth = e.GetPosition(null).X - this.marginLeft;
        this.marginHeight = e.GetPosition(null).Y - this.marginTop;

        if (this.marginWidth > 0 && this.marginHeight > 0)
        {
          this.selectGrid.Width = this.marginWidth;
          this.selectGrid.Height = this.marginHeight;
          this.SetMaskRectangle(this.marginLeft, this.marginTop, this.marginWidth, this.marginHeight);
        }
      }
      // display the guid line
      this.cursorGrid.SetValue(MarginProperty, new Thickness(e.GetPosition(null).X + 20, e.GetPosition(null).Y + 20, 0, 0));
    }
    /// <summary>
    /// 鼠标左键抬高方法
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    internal virtual void Window_MouseLeftButtonUp(Object sender, MouseButtonEventArgs e)
    {
      // A release ends the drag. From then on, catchfinished makes press and move events return
      // early.
      if (this.catchstart)
      {
        this.catchstart = false;
        this.catchfinished = true;
      }

      if (this.catchfinished)
      {
        // A selection of zero or negative size resets catchfinished, so the user can drag again,
        // since catchstart is already false.
        if (this.marginWidth > 0 && this.marginHeight > 0)
        {
          // The bar's right edge lines up with the selection's right edge. If the selection's
          // bottom plus the border passes 90% of the window height, the bar goes inside the
          // selection's top instead of below it. Example: Height 1000, top 800, height 120 gives
          // 925 > 900, so the bar is placed at y 805.
          Cursor = System.Windows.Input.Cursors.Arrow;

          // 控制工具栏的位置，根据是否超出了屏幕来放置位置
          if (this.marginTop + this.marginHeight + SELECTGRIDBORDER > this.Height * 0.9)
            this.controlGrid.SetValue(MarginProperty, new Thickness(this.marginLeft + this.marginWidth - CONTROLBARWIDTH - SELECTGRIDBORDER, this.marginTop+SELECTGRIDBORDER , 0, 0));
          else
            this.controlGrid.SetValue(MarginProperty, new Thickness(this.marginLeft + this.marginWidth - CONTROLBARWIDTH, this.marginTop + marginHeight + SELECTGRIDBORDER, 0, 0));
          // The cursor hint is hidden once the control bar appears.
          this.controlGrid.Visibility = Visibility.Visible;
          this.cursorGrid.Visibility = Visibility.Hidden;
        }
        else
          this.catchfinished = false;
      }
    }
  }
}
