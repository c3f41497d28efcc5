/*
 * Runs the data layer against real files and checks each change after a reload. Settings and
 * bookmarks are written through the shared repositories, then read back through a fresh NaSettings
 * or after BookList and OcrManager reload. Config keys are written into an XML file, OCR image
 * folders are reordered and pruned, pronunciation rules are imported, applied and exported, and
 * the web panel history is saved and reset. The repositories are process-wide shared instances, so
 * all tests share their stored state. The module initializer redirects USERPROFILE before any of
 * that state is touched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using NaturalReaderModel;
using Xunit;

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Lets [ModuleInitializer] compile even where the framework library has no such type: the
    /// compiler matches the attribute by its full name and namespace, so this internal copy serves.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace GALMENIX.Tests
{
    /// <summary>
    /// ClsUtils builds the user's data folder from USERPROFILE. Before any test runs it points at a
    /// folder beside the test assembly, so no test writes into the real user's folders.
    /// </summary>
    internal static class TestUserFolder
    {
        /// <summary>
        /// The compiler calls this from the module initializer, so it runs once when the assembly
        /// loads, before any test class or repository is first used.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Use()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "userprofile");
            Directory.CreateDirectory(folder);
            // The value ends with a separator, so a folder name concatenated straight onto it
            // still lands inside userprofile and not beside it.
            Environment.SetEnvironmentVariable("USERPROFILE", folder + Path.DirectorySeparatorChar);
        }
    }

    /// <summary>The data layer as the repositories, ClsUtils and the web panel use it.</summary>
    public class ModelTests
    {
        /// <summary>
        /// Each call makes a new GUID-named folder, so the same file name used twice (a.png in one
        /// test, story.txt in another) never overwrites an earlier file. The folders are left in
        /// place.
        /// </summary>
        static string NewFile(string name, string content)
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "testfiles", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void A_setting_and_a_books_bookmark_survive_a_reload_and_an_unwritten_setting_gives_the_callers_default()
        {
            SettingsRepository.sharedInstance.setXMLvalue("pdfzoom", "1.5");
            SettingsRepository.sharedInstance.Speed = "3";
            NaSettings reread = new NaSettings();
            // A separate NaSettings object sees the value, so the write reached the stored
            // settings and not just the repository's own copy.
            Assert.Equal("1.5", reread.GetEverything("pdfzoom", "1"));
            Assert.Equal("3", reread.Speed);
            Assert.Equal("d", SettingsRepository.sharedInstance.getXMLvalue("never written", "d"));
            // IsOffline = true is stored under the key IsOnline as the text "False": the inverse,
            // under another name.
            SettingsRepository.sharedInstance.IsOffline = true;
            Assert.Equal("False", new NaSettings().GetEverything("IsOnline", ""));

            string path = NewFile("story.txt", "Once.");
            DocumentRepository.sharedInstance.AddDocument(path, "story");
            // Page 4 and sentence 9 must still be there after BookList reloads from storage.
            DocumentRepository.sharedInstance.saveBookMark(path, 4, 9);
            BookList.SharedInstance().load();
            Assert.Equal(4, DocumentRepository.sharedInstance.getcurrentPage(path));
            Assert.Equal(9, DocumentRepository.sharedInstance.getcurrentSentence(path));
            Assert.Contains(DocumentRepository.sharedInstance.GetDocuments(), d => d.Path == path && d.Name == "story");

            DocumentRepository.sharedInstance.RemoveDocument(path, "story");
            BookList.SharedInstance().load();
            // Once the document is removed, the path is unknown and getcurrentPage falls back to
            // 1.
            Assert.Equal(1, DocumentRepository.sharedInstance.getcurrentPage(path));
        }

        [Fact]
        public void Writing_a_config_key_of_each_kind_keeps_the_keys_already_in_the_file()
        {
            string path = NewFile("config.xml", "<Xml><Voice><Rate>3</Rate></Voice></Xml>");
            // One key of each kind: text, bool and int. The dotted name places Name inside the
            // existing Voice element, beside the Rate already there.
            ClsConfigBase.Write(path, "Voice.Name", "Anna");
            ClsConfigBase.Write(path, "Font.Bold", true);
            ClsConfigBase.Write(path, "Font.Size", 12);
            // The boxed comparison against true and 12 requires Read to hand back a bool and an
            // int for those defaults, not text. Rate still reads "3", so writing kept it.
            Assert.Equal(new object[] { "3", "Anna", true, 12 }, new object[] { ClsConfigBase.ReadString(path, "Voice.Rate"),
                ClsConfigBase.ReadString(path, "Voice.Name"), ClsConfigBase.Read(path, "Font.Bold", false), ClsConfigBase.Read(path, "Font.Size", 0) });
        }

        [Fact]
        public void An_ocr_books_images_keep_their_order_after_a_swap_and_a_delete_across_a_reload()
        {
            ImageRepository images = ImageRepository.sharedInstance;
            // The GUID keeps the folder unique across tests and runs, since the repository is
            // shared and the lookup after reload goes by FolderPath.
            Ocr book = images.CreateFolderWithImageList("Book (3 pics #" + Guid.NewGuid().ToString("N") + ")", new List<string>());
            OcrImage a = images.AddImageToFolder(NewFile("a.png", "A"), book);
            OcrImage b = images.AddImageToFolder(NewFile("b.png", "B"), book);
            OcrImage c = images.AddImageToFolder(NewFile("c.png", "C"), book);

            // Order a, b, c becomes c, b, a after the swap. Deleting b leaves c, a, which is what
            // the reloaded list must show. The order is checked by file content, not by path.
            images.SwitchTwoImages(a, c, book);
            images.DeleteImage(b, book);
            Assert.False(File.Exists(b.Path));

            OcrManager.SharedInstance().load();
            Ocr reread = images.GetFolders().Single(o => o.FolderPath == book.FolderPath);
            Assert.Equal(new[] { "C", "A" }, reread.Images.Select(i => File.ReadAllText(i.Path)));
            // Each image's PdfPath is its own path with the extension changed to .pdf.
            Assert.Equal(Path.ChangeExtension(reread.Images[0].Path, ".pdf"), reread.Images[0].PdfPath);

            images.RemoveFolder(reread);
            Assert.False(Directory.Exists(book.FolderPath));
        }

        [Fact]
        public void Imported_pronunciation_rules_replace_two_words_report_both_positions_and_export_again()
        {
            PEManager pe = PEManager.SharedInstance();
            // Empties and saves the rule list first, so rules left by another run cannot change
            // the replacements below.
            pe.PeList.Clear();
            pe.save();
            string import = NewFile("pe.xml", "<Xml><W0><FindWord>Dr</FindWord><ReplaceWord>Doctor</ReplaceWord></W0>"
                + "<W1><FindWord>St.</FindWord><ReplaceWord>Street</ReplaceWord></W1></Xml>");
            ClsUtils.sharedInstance.LoadPEXml(import);
            // Reloads the manager's list so the imported rules are what it holds.
            pe.load();

            // "Drive" holds "Dr" but is another word, so it stays.
            string text = "Dr Lee lives on Elm St. by the Drive";
            Assert.Equal("Doctor Lee lives on Elm Street by the Drive", pe.replacePEditorWord(text));
            // Offsets are traced through the text. "Dr Lee lives on Elm " is 20 characters, so
            // "St." starts at 20. "Doctor" is 4 longer than "Dr", so "Street" starts at 24 in the
            // replaced text.
            List<PEManager.ReplacePosition> pos = pe.replacePEditorSentence(text);
            Assert.Equal(2, pos.Count);
            Assert.Equal(new object[] { 0, "Dr", 0, "Doctor" }, new object[] { pos[0].sourcePos, pos[0].sourceWord, pos[0].replacePos, pos[0].replaceWord });
            Assert.Equal(new object[] { 20, "St.", 24, "Street" }, new object[] { pos[1].sourcePos, pos[1].sourceWord, pos[1].replacePos, pos[1].replaceWord });

            // ClsTTS maps the words spoken from the replaced text back onto the original text.
            ClsTTS tts = new ClsTTS();
            tts.newtxt = pe.replacePEditorWord(text);
            tts.pos = pos;
            List<int[]> highlighted = new List<int[]>();
            tts.VoiceHighLight = (start, length) => highlighted.Add(new[] { start, length });
            // A replaced word maps onto its whole source word: Doctor (0,6) becomes (0,2). Any
            // other word moves back by the length earlier replacements added: Lee goes 7 to 3, and
            // Drive goes 38 to 31 after Doctor's 4 and Street's 3.
            tts.voicehighlightsub(0, 6);
            tts.voicehighlightsub(7, 3);
            tts.voicehighlightsub(24, 6);
            tts.voicehighlightsub(38, 5);
            Assert.Equal(new[] { new[] { 0, 2 }, new[] { 3, 3 }, new[] { 20, 3 }, new[] { 31, 5 } }, highlighted);

            string export = Path.Combine(Path.GetDirectoryName(import), "out.xml");
            ClsUtils.sharedInstance.SavePEXml(export);
            XmlDocument doc = new XmlDocument();
            doc.Load(export);
            // The export writes one child element per rule, each with FindWord and ReplaceWord, in
            // the imported order.
            Assert.Equal(new[] { "Dr", "Doctor", "St.", "Street" }, doc.DocumentElement.ChildNodes.Cast<XmlNode>().SelectMany(w => new[] { w["FindWord"].InnerText, w["ReplaceWord"].InnerText }));
        }

        [Fact]
        public void The_web_panel_history_shows_new_addresses_newest_first_after_the_defaults_and_clears_to_the_defaults()
        {
            WebPanelViewModel panel = new WebPanelViewModel();
            // Clears first so the list starts from the three defaults, whatever earlier runs
            // saved.
            panel.ClearURLCommand.Execute(null);
            panel.AddURLCommand.Execute("http://127.0.0.1/a");
            panel.AddURLCommand.Execute("http://127.0.0.1/b");
            panel.AddURLCommand.Execute("http://127.0.0.1/a");

            // A new view model shows the saved history. The repeated "a" is moved to the front,
            // not listed twice, so the entries after the three defaults are newest first.
            Assert.Equal(new[] { "http://127.0.0.1/a", "http://127.0.0.1/b" }, new WebPanelViewModel().HistoryList.Skip(3));

            panel.ClearURLCommand.Execute(null);
            Assert.Equal(3, panel.HistoryList.Count);
            // Clearing restores the three defaults both in this instance and in what a new one
            // loads.
            Assert.Equal(3, new WebPanelViewModel().HistoryList.Count);
        }
    }
}
