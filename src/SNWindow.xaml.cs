/*
 * Checks a typed serial number. On success it stores the serial in the settings repository and
 * closes with DialogResult true; on repeated failure or cancel it closes with DialogResult false.
 * btnOK_Click runs its checks in order: checkSN on the trimmed text, then CheckReg against the
 * machine code, then OCR activation for one version value. count carries the remaining tries
 * between clicks, and SNtxt_TextChanged strips separators before any check sees the text.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using ClassLibrarySN;

namespace GALMENIX
{
    /// <summary>
    /// 激活窗口
    /// </summary>
    public partial class SNWindow : Window
    {
        /// <summary>
        /// 最大输入序列号错误次数
        /// </summary>
        internal readonly int MAXERROR = 3;
        internal int nError = 0;
        /// <summary>
        /// Tries left for the serial number; it starts at MAXERROR and drops by one for each serial
        /// that checkSN rejects.
        /// </summary>
        internal int count;
        public SNWindow()
        {
            nError = 0;
            InitializeComponent();
            count = MAXERROR;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (ClsUtils.sharedInstance.checkSN(SNtxt.Text.Trim()))
            {
                string activeCode = ClassLibrarySN.CLsSNCheck.Instance.GetMachineCode();
                string SN = SNtxt.Text.Trim();
                if (SNtxt.Text.Trim() != "")
                {
                    // CheckReg's string result is compared after lowering, so "False" or "FALSE"
                    // also ends the dialog with DialogResult false, and the serial is not saved.
                    if (ClsUtils.sharedInstance.CheckReg(SNtxt.Text.Trim(), activeCode).ToLower() == "false")
                    {
                        this.DialogResult = false;
                        this.Close();
                        return;
                    }
                    // Only when GetVersion's value casts to 3 does this block derive an OCR key,
                    // save it under "OCRSN" and pass it to FREngineLM.exe in the bin folder under
                    // the startup path. The "runas" verb asks Windows to start that program
                    // elevated, and the dialog does not wait for it.
                    if ((int)ClsUtils.sharedInstance.GetVersion(SNtxt.Text.Trim()) == 3)
                    {
                        string strOCRKey = ClsUtils.sharedInstance.GetOCRReg(SN);
                        System.Windows.Forms.Application.DoEvents();
                        SettingsRepository.sharedInstance.setXMLvalue("OCRSN", strOCRKey);
                        ProcessStartInfo start = new ProcessStartInfo();
                        Process p = new Process();
                        start.WorkingDirectory = System.Windows.Forms.Application.StartupPath + "\\bin";
                        start.Verb = "runas";
                        start.FileName = "FREngineLM.exe";
                        start.Arguments = "/SN=" + strOCRKey + " /SilentActivation";
                        p = Process.Start(start);
                       
                    }
                }

                SettingsRepository.sharedInstance.SN = SNtxt.Text.Trim();
                this.DialogResult = true;
                tishilbl.Content = "Please enter the Serial Number below and then click \"Next\" to activte the product.";
                this.Close();
            }
            else
            {
                count--;
                // With MAXERROR at 3, rejections leave count at 2, 1 and then 0, and the fourth
                // rejection gives -1 and closes the dialog, so the user gets four tries in all.
                if (count < 0)
                {
                    this.DialogResult = false;
                    this.Close();
                    return;
                }

                SNtxt.Text = "";
                tishilbl.Content = "Your serial number is incorrect, please try again.";
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Whether or not ReEnterSnFlag is set, cancelling closes the dialog with DialogResult
            // false.
            if (ClsUtils.ReEnterSnFlag == true)
            {
                this.DialogResult = false;
                this.Close();
                return;
                
            }
                   
            this.DialogResult = false;
            this.Close();
        }

        private void Grid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so the button state is checked
            // first; this lets the window be dragged by its grid.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                this.DragMove();
        }

        private void SNtxt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Removes hyphens and spaces as the user types or pastes, so "AB-CD EF" becomes
            // "ABCDEF" before btnOK_Click trims and checks it.
            string strsn = SNtxt.Text;
            if (strsn.Length > 0)
            {
                strsn = strsn.Replace("-", "");
                strsn = strsn.Replace(" ", "");
            }
            SNtxt.Text = strsn;
        }

    }
}
