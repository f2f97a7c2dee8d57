/*
 * Tests joining of subtitle entries, both through ZParser alone and through FrmMain.merge_file,
 * and the round trip of settings through FrmOptions and the options file. Each test gets its own
 * new temp directory as the working directory, and Dispose restores the old one and deletes the
 * temp directory. start() empties Options.options and creates a new FrmMain, which creates Options
 * again. Calling start() a second time after saving therefore acts like a restart that has to read
 * the saved file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

using SubtitleMerger;
using SubtitleMerger.classes;

// Options is static and reads options.xml from the working directory, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SubtitleMerger.Tests
{
    /// <summary>
    /// Each test starts as a new process would: in an empty working directory, with Options reset,
    /// and with the main window created (it creates Options and the progress bar ZParser drives).
    /// </summary>
    public class MergerTests : IDisposable
    {
        private readonly String old_dir = Directory.GetCurrentDirectory();
        /// <summary>
        /// A random name gives each test its own empty directory, so no options.xml or output file
        /// is left over from another test.
        /// </summary>
        private readonly String work_dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private FrmMain frm;

        private const String question = "1\n00:00:01,000 --> 00:00:02,000\nHow are you?";
        private const String reply = "2\n00:00:02,500 --> 00:00:03,500\nFine.";

        public MergerTests()
        {
            Directory.CreateDirectory(work_dir);
            Directory.SetCurrentDirectory(work_dir);
            start();
        }

        public void Dispose()
        {
            frm.Dispose();
            Directory.SetCurrentDirectory(old_dir);
            Directory.Delete(work_dir, true);
        }

        private void start()
        {
            // Options.options is static, so it is replaced with an empty dictionary to drop values
            // set by an earlier test.
            Options.options = new Dictionary<String, String>();
            frm = new FrmMain();
        }

        private static String parse(String content)
        {
            ZParser parser = new ZParser();
            parser.reset_subtitle();
            parser.set_content(content);
            parser.make_boxes();
            // A false result fails the test here, instead of going on to compare a partial
            // subtitle.
            Assert.True(parser.run_parser());
            return parser.get_subtitle();
        }

        private Boolean merge(String content)
        {
            File.WriteAllText("film.srt", content);
            // The input is written relative to work_dir, and merge_file gets the full path, so the
            // output lands in work_dir where the assertions read it.
            return frm.merge_file(Path.Combine(work_dir, "film.srt"));
        }

        [Fact]
        public void merge_file_joins_question_and_reply_and_writes_merged_file()
        {
            // Uses \r\n endings, a trailing blank entry and italic tags to exercise the clean-up
            // in merge_file before parsing.
            Assert.True(merge("1\r\n00:00:01,000 --> 00:00:02,000\r\nHow are you?\r\n\r\n"
                + "2\r\n00:00:02,500 --> 00:00:03,500\r\n<i>Fine.</i>\r\n\r\n"
                + "3\r\n00:00:10,000 --> 00:00:11,000\r\nBye.\r\n\r\n"));

            // With default options the first two entries join into one spanning 1,000 to 3,500,
            // the reply gets a dash and loses its italics, and Bye is renumbered 2.
            Assert.Equal("1\n00:00:01,000 --> 00:00:03,500\nHow are you?\n-Fine.\n\n"
                + "2\n00:00:10,000 --> 00:00:11,000\nBye.", File.ReadAllText("film_merged.srt"));
        }

        [Fact]
        public void merge_file_writes_nothing_when_an_entry_lacks_its_time_line()
        {
            // Entry 2 has no time line; the reply is renumbered 3 to keep the numbering in order.
            Assert.False(merge(question + "\n\n2\nNo time.\n\n" + reply.Replace("2\n", "3\n")));
            Assert.False(File.Exists("film_merged.srt"));
        }

        [Theory]
        [InlineData("MaxDuration", "2500")]
        [InlineData("DurationLines", "500")]
        [InlineData("CharsLimit", "16")]
        public void each_limit_stops_a_join(String key, String value)
        {
            Options.set(key, value);
            // Each value matches this pair exactly: the joined span is 2500 ms (1,000 to 3,500),
            // the gap is 500 ms (2,000 to 2,500), and the texts are 12 and 5 characters. The pair
            // is expected to stay apart each time.
            Assert.Equal(question + "\n\n" + reply, parse(question + "\n\n" + reply));
        }

        [Fact]
        public void at_most_two_entries_join()
        {
            // A and B join into 1,000 to 2,000, but C stays separate even though it starts 100 ms
            // after B, and is renumbered 2.
            Assert.Equal("1\n00:00:01,000 --> 00:00:02,000\nA\nB\n\n2\n00:00:02,100 --> 00:00:02,500\nC",
                parse("1\n00:00:01,000 --> 00:00:01,500\nA\n\n2\n00:00:01,600 --> 00:00:02,000\nB\n\n"
                    + "3\n00:00:02,100 --> 00:00:02,500\nC"));
        }

        [Fact]
        public void insert_dash_false_leaves_reply_alone()
        {
            Options.set("InsertDash", "False");
            Assert.Equal("1\n00:00:01,000 --> 00:00:03,500\nHow are you?\nFine.", parse(question + "\n\n" + reply));
        }

        [Fact]
        public void saved_settings_are_read_back_at_next_start_and_used_by_merge()
        {
            using (FrmOptions options = new FrmOptions())
            {
                options.text_boxes["CharsLimit"].Text = "16";
                options.save_options();
            }
            frm.Dispose();
            // Options.options is emptied here, so the 16 checked next can come only from the saved
            // file.
            start();

            Assert.Equal("16", Options.get("CharsLimit"));
            Assert.True(merge(question + "\n\n" + reply));
            Assert.Equal(question + "\n\n" + reply, File.ReadAllText("film_merged.srt"));
        }

        [Fact]
        public void save_keeps_defaults_and_a_setting_saved_empty_falls_back()
        {
            using (FrmOptions options = new FrmOptions())
            {
                options.text_boxes["FileSufix"].Text = "_joined";
                // After the restart the pair still joins, so a setting saved empty is not used as
                // the limit.
                options.text_boxes["CharsLimit"].Text = "";
                options.save_options();
            }
            // Saving changes only stored values; the default suffix is still _merged.
            Assert.Equal("_merged", Options.get_defaults("FileSufix"));

            frm.Dispose();
            start();
            Assert.True(merge(question + "\n\n" + reply));
            Assert.Equal("1\n00:00:01,000 --> 00:00:03,500\nHow are you?\n-Fine.", File.ReadAllText("film_joined.srt"));
        }

        [Fact]
        public void settings_written_on_one_line_are_all_read()
        {
            // All elements sit on a single line with no whitespace between them.
            File.WriteAllText("options.xml", "<Options><CharsLimit>16</CharsLimit><FileSufix>_joined</FileSufix></Options>");
            frm.Dispose();
            start();
            Assert.Equal("16", Options.get("CharsLimit"));
            Assert.Equal("_joined", Options.get("FileSufix"));
        }
    }
}
