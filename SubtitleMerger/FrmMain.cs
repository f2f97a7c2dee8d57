using System;
using System.IO;
using System.Windows.Forms;

using SubtitleMerger.classes;

namespace SubtitleMerger
{
    /// <summary>
    /// Main window: the user picks .srt files and merges each of them with ZParser.
    /// </summary>
    public class FrmMain : Form
    {
        // ZParser drives this bar while it runs, so it is static.
        public static ProgressBar pbM;
        private ListBox lstFiles = new ListBox();
        private TextBox txtLog = new TextBox();

        public FrmMain()
        {
            // Options must be created once before Options.get is called.
            new Options();

            Text = "Subtitle Merger";
            Width = 600;
            Height = 450;

            pbM = new ProgressBar();
            pbM.Dock = DockStyle.Bottom;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Top;
            buttons.AutoSize = true;
            add_button(buttons, "Open...", btnOpen_Click);
            add_button(buttons, "Merge", btnMerge_Click);
            add_button(buttons, "Options...", btnOptions_Click);

            lstFiles.Dock = DockStyle.Top;
            lstFiles.Height = 120;

            txtLog.Dock = DockStyle.Fill;
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;

            // Docking goes from the last added control to the first, so Fill comes first.
            Controls.Add(txtLog);
            Controls.Add(lstFiles);
            Controls.Add(buttons);
            Controls.Add(pbM);
        }

        private void add_button(FlowLayoutPanel panel, String text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += click;
            panel.Controls.Add(button);
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "SubRip files (*.srt)|*.srt";
                dialog.Multiselect = true;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    lstFiles.Items.Clear();
                    lstFiles.Items.AddRange(dialog.FileNames);
                }
            }
        }

        private void btnMerge_Click(object sender, EventArgs e)
        {
            foreach (String file_path in lstFiles.Items)
            {
                merge_file(file_path);
            }
        }

        private void btnOptions_Click(object sender, EventArgs e)
        {
            using (FrmOptions frm = new FrmOptions())
            {
                frm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Merges one file and writes the result beside it as its name + FileSufix + ".srt".
        /// Returns false, and writes nothing, when the parser cannot read the file.
        /// </summary>
        public Boolean merge_file(String file_path)
        {
            // The parser splits entries on a bare "\n\n" and fails on an empty last entry.
            String content = File.ReadAllText(file_path).Replace("\r\n", "\n").Trim();
            if (Options.get("RemoveItalic").Equals("True"))
            {
                content = content.Replace("<i>", "").Replace("</i>", "");
            }

            ZParser parser = new ZParser();
            parser.reset_subtitle();
            parser.set_content(content);
            parser.make_boxes();
            if (!parser.run_parser())
            {
                txtLog.AppendText(Path.GetFileName(file_path) + ": could not be merged" + Environment.NewLine);
                return false;
            }

            String new_path = Path.Combine(Path.GetDirectoryName(file_path),
                Path.GetFileNameWithoutExtension(file_path) + Options.get("FileSufix") + ".srt");
            String subtitle = parser.get_subtitle();
            File.WriteAllText(new_path, subtitle);
            txtLog.AppendText(Path.GetFileName(file_path) + ": " + parser.get_lines_num(content) + " entries, "
                + Path.GetFileName(new_path) + ": " + parser.get_lines_num(subtitle) + " entries"
                + Environment.NewLine);
            return true;
        }
    }
}
