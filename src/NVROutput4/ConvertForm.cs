/*
 * Builds the conversion options dialog in code and fills each control from a ClsOutput's fields.
 * The OK button copies the choices back into those fields, while Cancel leaves them unchanged. The
 * quality list is rebuilt from ClsOutput.Bitrates whenever the advanced format changes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace NVROutput4
{
    /// <summary>
    /// The options asked before a conversion: simple level or advanced format and bit rate, the file
    /// type and the folder. OK writes them back into the ClsOutput.
    /// </summary>
    internal class ConvertForm : Form
    {
        private readonly ClsOutput output;
        private readonly RadioButton simpleRadio = new RadioButton { Text = "Simple", Location = new Point(12, 12), AutoSize = true };
        private readonly RadioButton advancedRadio = new RadioButton { Text = "Advanced", Location = new Point(12, 44), AutoSize = true };
        private readonly ComboBox simpleComb = new ComboBox { Location = new Point(110, 10), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox advancedComb = new ComboBox { Location = new Point(110, 42), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox qualityComb = new ComboBox { Location = new Point(110, 74), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox typeComb = new ComboBox { Location = new Point(110, 106), Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TextBox pathBox = new TextBox { Location = new Point(110, 138), Width = 190 };

        internal ConvertForm(ClsOutput output)
        {
            this.output = output;
            Text = "Convert to Audio File";
            ClientSize = new Size(344, 212);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            // backImagePath is joined to the file name with no separator, so it must end in one or
            // be empty.
            if (File.Exists(output.backImagePath + "back.png")) BackgroundImage = Image.FromFile(output.backImagePath + "back.png");

            var browse = new Button { Text = "...", Location = new Point(304, 137), Width = 26 };
            var ok = new Button { Text = "OK", Location = new Point(174, 176), DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", Location = new Point(255, 176), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { simpleRadio, advancedRadio, simpleComb, advancedComb, qualityComb, typeComb, pathBox, browse, ok, cancel,
                new Label { Text = "Quality", Location = new Point(30, 77), AutoSize = true },
                new Label { Text = "File type", Location = new Point(30, 109), AutoSize = true },
                new Label { Text = "Save in", Location = new Point(30, 141), AutoSize = true } });
            AcceptButton = ok;
            CancelButton = cancel;

            simpleComb.Items.AddRange(ClsOutput.Levels);
            advancedComb.Items.AddRange(ClsOutput.Formats);
            typeComb.Items.AddRange(ClsOutput.FileTypes);
            // Subscribed before the format is selected below, so that selection runs FillQuality
            // and qualityComb already has items when its index is set; setting index 0 on an empty
            // list would throw.
            advancedComb.SelectedIndexChanged += (s, e) => FillQuality();
            simpleRadio.CheckedChanged += (s, e) => Enable();

            simpleComb.SelectedIndex = Math.Max(0, Math.Min(2, output.simplyControl));
            advancedComb.SelectedItem = output.format;
            // A format not in the list falls back to index 18, SAFT22kHz16BitMono, which is also
            // ClsOutput's starting format.
            if (advancedComb.SelectedIndex < 0) advancedComb.SelectedIndex = 18;
            qualityComb.SelectedIndex = Math.Max(0, Math.Min(qualityComb.Items.Count - 1, output.mp3Ogg));
            typeComb.SelectedItem = output.fileType;
            pathBox.Text = output.savePath;
            simpleRadio.Checked = output.optionControl == 0;
            advancedRadio.Checked = output.optionControl != 0;
            // Called directly because CheckedChanged fires only on a change: when advanced was
            // stored, simpleRadio stays unchecked and no event runs.
            Enable();

            browse.Click += (s, e) =>
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = pathBox.Text })
                {
                    // The separator is added because ClsOutput builds the file name as savePath +
                    // oriFileName with nothing between them.
                    if (dialog.ShowDialog(this) == DialogResult.OK) pathBox.Text = dialog.SelectedPath + "\\";
                }
            };
            ok.Click += (s, e) =>
            {
                // Both the simple level and the advanced format are saved whatever the mode, and
                // optionControl decides which one TranStr uses after ShowDialog returns OK.
                output.optionControl = simpleRadio.Checked ? 0 : 1;
                output.simplyControl = simpleComb.SelectedIndex;
                output.format = advancedComb.SelectedItem.ToString();
                output.mp3Ogg = qualityComb.SelectedIndex;
                output.fileType = typeComb.SelectedItem.ToString();
                output.savePath = pathBox.Text;
            };
        }

        /// <summary>The same quality position is kept when the format moves to the other bit rate table.</summary>
        private void FillQuality()
        {
            int kept = qualityComb.SelectedIndex;
            qualityComb.Items.Clear();
            // Index 24, the first 32 kHz format, switches to the second table; this is the same
            // split that ClsOutput.TranStr uses.
            qualityComb.Items.AddRange(ClsOutput.Bitrates[advancedComb.SelectedIndex < 24 ? 0 : 1].Select(r => r + " kbit").ToArray<object>());
            // Both tables have 14 entries, so a kept position is always valid; for example,
            // position 3 stays 3 (32 kbit becomes 56 kbit), and -1 on the first fill becomes 0.
            qualityComb.SelectedIndex = Math.Max(0, kept);
        }

        private void Enable()
        {
            simpleComb.Enabled = simpleRadio.Checked;
            // In simple mode only the level list can be used, and in advanced mode only the format
            // and bit rate lists; file type and folder stay enabled.
            advancedComb.Enabled = qualityComb.Enabled = !simpleRadio.Checked;
        }
    }
}
