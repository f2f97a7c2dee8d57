/*
 * Builds a fixed-size dialog with a label and text box for each of four text settings and a check
 * box for each of two on/off settings, and keys every control by its setting name. The fields are
 * filled from Options.get when the dialog opens. Defaults refills them from Options.get_defaults
 * without storing anything. Save copies every field back through Options.set, writes
 * Options.options to Options.file_path with ZSettings, then closes. Cancel closes without storing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using SubtitleMerger.classes;

namespace SubtitleMerger
{
    /// <summary>
    /// Settings window: shows the six settings of Options, restores their defaults and saves them
    /// to Options.file_path.
    /// </summary>
    public class FrmOptions : Form
    {
        /// <summary>
        /// Keyed by setting name: show_options and save_options loop over these maps, so a setting
        /// is loaded and saved only if it has a control here.
        /// </summary>
        internal Dictionary<String, TextBox> text_boxes = new Dictionary<String, TextBox>();
        // Check boxes are stored as "True" or "False", the form the defaults use.
        internal Dictionary<String, CheckBox> check_boxes = new Dictionary<String, CheckBox>();

        public FrmOptions()
        {
            Text = "Options";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new System.Drawing.Size(300, 240);

            // y is the top of the next row and grows 28 per row, so the six rows end at 12 + 6 *
            // 28 = 180 and the buttons sit at 190, inside the 240-high client area.
            int y = 12;
            foreach (String key in new String[] { "MaxDuration", "DurationLines", "CharsLimit", "FileSufix" })
            {
                Label label = new Label();
                label.Text = key;
                label.SetBounds(12, y + 3, 110, 20);
                TextBox text_box = new TextBox();
                text_box.SetBounds(130, y, 150, 20);
                text_boxes[key] = text_box;
                Controls.Add(label);
                Controls.Add(text_box);
                y += 28;
            }
            foreach (String key in new String[] { "InsertDash", "RemoveItalic" })
            {
                CheckBox check_box = new CheckBox();
                check_box.Text = key;
                check_box.SetBounds(12, y, 200, 20);
                check_boxes[key] = check_box;
                Controls.Add(check_box);
                y += 28;
            }

            // Changes only the controls; nothing reaches Options until Save is pressed.
            add_button("Defaults", 12, y, delegate { show_options(Options.get_defaults); });
            // Enter triggers Save and Escape triggers Cancel; Save stores the fields before it
            // closes.
            AcceptButton = add_button("Save", 112, y, delegate { save_options(); Close(); });
            CancelButton = add_button("Cancel", 205, y, delegate { Close(); });

            // Options must already exist here, which FrmMain's constructor ensures.
            show_options(Options.get);
        }

        private Button add_button(String text, int x, int y, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(x, y + 10, 75, 25);
            button.Click += click;
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Fills every field from source, which is Options.get or Options.get_defaults.
        /// </summary>
        private void show_options(Func<String, String> source)
        {
            foreach (KeyValuePair<String, TextBox> entry in text_boxes)
                entry.Value.Text = source(entry.Key);
            foreach (KeyValuePair<String, CheckBox> entry in check_boxes)
                entry.Value.Checked = source(entry.Key).Equals("True");
        }

        /// <summary>
        /// Stores every field with Options.set and writes Options.options to the settings file.
        /// </summary>
        internal void save_options()
        {
            foreach (KeyValuePair<String, TextBox> entry in text_boxes)
                Options.set(entry.Key, entry.Value.Text);
            foreach (KeyValuePair<String, CheckBox> entry in check_boxes)
                Options.set(entry.Key, entry.Value.Checked.ToString());
            // Written after every set call, so the file receives the whole updated dictionary.
            new ZSettings.ZSettings(Options.file_path).WriteDocument(Options.options);
        }
    }
}
