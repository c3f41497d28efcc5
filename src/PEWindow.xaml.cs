/*
 * Edits a shared list of source-word and replacement pairs held by PEManager, and shows it as
 * numbered rows in wordsList. Every edit goes to PEManager first; initContentData then rebuilds
 * the rows from PeList in the same order. Because of this, a row's SelectedIndex is also its index
 * in PeList, which modify, delete and selection rely on. The list can be imported from or exported
 * to an XML file through ClsUtils. The replacement text can also be spoken with the reader and
 * speed stored in the settings.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using System.Media;

namespace GALMENIX
{
    /// <summary>
    /// PEWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PEWindow : Window
    {
        /// <summary>
        /// Backs contentData, the collection bound as the list's DataContext. It is rebuilt from
        /// PeList after every change.
        /// </summary>
        ObservableCollection<PEObject> wordRows;

        public PEWindow()
        {
            InitializeComponent();
            // Loads PeList before initContentData reads it, so the rows show the stored list.
            NaturalReaderModel.PEManager.SharedInstance().load();
            contentData = new ObservableCollection<PEObject>();
            // Binding goes through DataContext, so replacing the collection also means rebinding
            // it, as the import does.
            wordsList.DataContext = contentData;
            initContentData();
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        internal virtual ObservableCollection<PEObject> contentData
        {
            get
            {
                return wordRows;
            }
            set
            {
                wordRows = value;
            }
        }
        /// <summary>
        /// Clears the rows and refills them from PeList in order, numbering from 1. For example,
        /// two entries give rows "1" and "2". A null PeList leaves the list empty.
        /// </summary>
        internal virtual void initContentData()
        {
            contentData.Clear();
            int index = 0;
            List<NaturalReaderModel.PEditor> tempPeList = NaturalReaderModel.PEManager.SharedInstance().PeList;
            if (tempPeList != null)
            {
                foreach (var item in tempPeList)
                {
                    // PEObject is a struct, so Add copies the value in.
                    PEObject pes = new PEObject();
                    pes.wordIndex = "";
                    pes.sourceWord = "";
                    pes.replaceWord = "";
                    // The counter is raised before use, so numbering starts at 1 rather than 0.
                    index++;

                    pes.wordIndex = index.ToString();
                    pes.sourceWord = item.SourceWord;
                    pes.replaceWord = item.ReplaceWord;

                    contentData.Add(pes);
                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }



        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void addClick(object sender, RoutedEventArgs e)
        {
            string sourceStr = sourceField.Text.Trim();
            string replaceStr = replaceField.Text.Trim();


            // Both trimmed fields must be non-empty; otherwise the click does nothing.
            if (sourceStr.Length != 0 && replaceStr.Length != 0)
            {

                // A pair that differs only in case, such as "Read" and "read", is ignored without
                // a message.
                if (sourceStr.ToLower() == replaceStr.ToLower())
                    return;

                List<NaturalReaderModel.PEditor> tempPeList = NaturalReaderModel.PEManager.SharedInstance().PeList;

                if (tempPeList != null)
                {
                    foreach (var item in tempPeList)
                    {
                        // The duplicate check is an exact, case-sensitive match, so "Cat" and
                        // "cat" can both be added.
                        if (sourceStr == item.SourceWord)
                        {
                            System.Windows.Forms.MessageBox.Show("Source word already exists! ");
                            return;    
                        }

                    }
                }


                
                // Adds the pair through PEManager and then rebuilds the rows, so the view matches
                // PeList.
                NaturalReaderModel.PEManager.SharedInstance().addPEditor(sourceStr, replaceStr);
                initContentData();

                sourceField.Text = "";
                replaceField.Text = "";
                
            }
        }

        private void modifyClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // SelectedIndex is -1 when no row is selected. Indexing PeList with it then
                // throws, and the catch below only clears the fields.
                int cIndex = wordsList.SelectedIndex;
                NaturalReaderModel.PEditor cPeditor = NaturalReaderModel.PEManager.SharedInstance().PeList[cIndex];

                string sourceStr = sourceField.Text.Trim();
                string replaceStr = replaceField.Text.Trim();

                if (sourceStr.ToLower() == replaceStr.ToLower())
                    return;

                // Updates the selected entry in place, so it keeps its position in the list.
                NaturalReaderModel.PEManager.SharedInstance().updatePEditor(sourceStr, replaceStr, cPeditor);

                initContentData();

                sourceField.Text = "";
                replaceField.Text = "";

            }
            catch (Exception)
            {
                sourceField.Text = "";
                replaceField.Text = "";
            }

        }

        private void deleteClick(object sender, RoutedEventArgs e)
        {

            // An empty list returns before the confirmation window is shown.
            if (NaturalReaderModel.PEManager.SharedInstance().PeList.Count == 0)
                return;
            
            try
            {
                MainWindow wd = (MainWindow)System.Windows.Application.Current.MainWindow;

                if (wd.ShowConfirmWindow("", "Are you sure you wish to deleted this word in the list?", "delete", false))
                {

                    // The selected row index is used directly as the PeList index. Any exception,
                    // including one from having no row selected, is caught and ignored.
                    int cIndex = wordsList.SelectedIndex;
                    NaturalReaderModel.PEditor cPeditor = NaturalReaderModel.PEManager.SharedInstance().PeList[cIndex];
                    NaturalReaderModel.PEManager.SharedInstance().deletePEditor(cPeditor);
                    initContentData();
                }

            }
            catch (Exception)
            {
            }
        }

        private void deleteAllClick(object sender, RoutedEventArgs e)
        {
            if (NaturalReaderModel.PEManager.SharedInstance().PeList.Count == 0)
                return;

            try
            {
                MainWindow wd = (MainWindow)System.Windows.Application.Current.MainWindow;

                if (wd.ShowConfirmWindow("", "Are you sure you wish to deleted all the words in the list?", "delete", false))
                {
                    // Clears the shared PeList directly, then calls save so the empty list is
                    // stored.
                    NaturalReaderModel.PEManager.SharedInstance().PeList.Clear();
                    NaturalReaderModel.PEManager.SharedInstance().save();
                    initContentData();
                    sourceField.Text = "";
                    replaceField.Text = "";
                }
            }
            catch (Exception)
            {

            }
        }

        private void wordsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int cIndexHome = wordsList.SelectedIndex;

            // With no row selected, both fields are cleared instead of reading PeList.
            if (cIndexHome < 0)
            {

                sourceField.Text = "";
                replaceField.Text = "";

                return;
            }

            // The row index maps to PeList because initContentData builds the rows in list order.
            NaturalReaderModel.PEditor cPeditorHome = NaturalReaderModel.PEManager.SharedInstance().PeList[cIndexHome];

            sourceField.Text = cPeditorHome.SourceWord;
            replaceField.Text = cPeditorHome.ReplaceWord;
           
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
                this.DragMove();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            ClsTTS tSpeakManager = new ClsTTS();

            int nVType;
            // If the stored reader or speed value does not parse, TryParse leaves 0 in its place.
            int.TryParse(SettingsRepository.sharedInstance.Reader, out nVType);

            int nSpeed;
            int.TryParse(SettingsRepository.sharedInstance.Speed, out nSpeed);

            // Speaks the current replacement text, letting the user hear how the replacement will
            // sound.
            tSpeakManager.BeginSpeak(replaceField.Text, nVType, nSpeed);
        }

        private void importbtn_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog open = new Microsoft.Win32.OpenFileDialog();
            open.Filter = "All supported files|*.xml";
            open.FileName = "";
            open.CheckFileExists = false;
            open.CheckPathExists = true;
            open.ValidateNames = false;
            bool isOk = open.ShowDialog() == true;
            // A cancelled dialog leaves FileName empty, so the method returns here.
            if (open.FileName == "")
                return;
            if (isOk)
            {
                // After loading the XML and processing pending messages, PEManager reloads. A new
                // collection is bound, and the rows are rebuilt from it.
                ClsUtils.sharedInstance.LoadPEXml(open.FileName);
                System.Windows.Forms.Application.DoEvents();

                NaturalReaderModel.PEManager.SharedInstance().load();
                contentData = new ObservableCollection<PEObject>();
                wordsList.DataContext = contentData;
                initContentData();

            }
        }

        private void exportbtn_Click(object sender, RoutedEventArgs e)
        {


            Microsoft.Win32.SaveFileDialog open = new Microsoft.Win32.SaveFileDialog();
            open.Filter = "All supported files|*.xml";
            open.FileName = "";
            open.CheckFileExists = false;
            open.CheckPathExists = true;
            open.ValidateNames = false;

            bool isOk = open.ShowDialog() == true;
            if (open.FileName == "")
                return;

            if (isOk)
            {
                // Writes the current list to the chosen file, then reports that the export is
                // done.
                ClsUtils.sharedInstance.SavePEXml(open.FileName);
                System.Windows.Forms.Application.DoEvents();

                System.Windows.Forms.MessageBox.Show("Export finished.");

            }


        }
    }
}
