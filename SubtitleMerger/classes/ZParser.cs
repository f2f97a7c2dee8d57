/*
 * Merges neighbouring SRT-style cues whose combined span, gap and text length stay within the
 * configured limits, and renumbers the output. The intended flow is set_content for the raw text,
 * make_boxes to split it into cues, run_parser to build the result in new_f, then get_subtitle to
 * read it. merge and just_add share index for numbering and append to new_f, so reset_subtitle is
 * needed between files. Progress is shown on FrmMain.pbM.
 */
using System;

namespace SubtitleMerger.classes
{
    class ZParser
    {
        /// <summary>
        /// file_content is the raw input; new_f accumulates the rewritten cues.
        /// </summary>
        public String file_content = "", new_f = "";
        public String[] boxes = new String[0], box = new String[0];
        /// <summary>
        /// Number of the last cue written; the next cue gets index + 1.
        /// </summary>
        public int index;

        public void set_content(String file_content_)
        {
            file_content = file_content_;
        }

        public void make_boxes()
        {
            // Cues are expected to be separated by a blank line written as two \n characters.
            boxes = file_content.Split(new String[] { "\n\n" }, StringSplitOptions.None);
            FrmMain.pbM.Maximum = boxes.Length;
        }

        public int get_lines_num(String content)
        {
            // Counts blocks after trimming, e.g. "1\n...\n\n2\n..." gives 2.
            return content.Trim().Split(new String[] { "\n\n" }, StringSplitOptions.None).Length;
        }

        //In this method we linearly search subtitles by 2 to merge them, accourding to the rules.
        public Boolean run_parser()
        {
            bool success;
            try
            {
                String[] new_boxes = (String[])boxes.Clone();
                // backup is read for the next cue's timing, while new_boxes supplies the current
                // one.
                String[] backup = (String[])boxes.Clone();
                // merged[k] is true when box k was already consumed by merging it into box k-1,
                // so it must not be written again.
                Boolean[] merged = new Boolean[new_boxes.Length];
                // The input is no longer needed once copied; output goes to new_f.
                file_content = "";
                for (int i = 0; i < new_boxes.Length; i++)
                {
                    if (i == 0)
                    {
                        merged[0] = false; /* if we are in first item we are sure that no merging is happened */
                    }
                    if (i < (new_boxes.Length - 1))
                    {
                        //we are not in last item?
                        box = new_boxes[i].Split(new String[] { "\n" }, StringSplitOptions.None);
                        String[] timeL = box[1].Split(new String[] { "-->" }, StringSplitOptions.None);
                        String[] timeN;
                        if (new_boxes.Length > i)
                        {
                            String[] tmp_box = backup[i + 1].Split(new String[] { "\n" }, StringSplitOptions.None);
                            timeN = tmp_box[1].Split(new String[] { "-->" }, StringSplitOptions.None);
                        }
                        else
                        {
                            timeN = new String[2];
                            timeN[0] = timeN[1] = "999999"; //almost infinity
                        }

                        //time in ms
                        int ltime1 = make_ms(timeL[0]);
                        int ltime2 = make_ms(timeL[1]);
                        int ntime1 = make_ms(timeN[0]);
                        int ntime2 = make_ms(timeN[1]);

                        // Merges do not chain: after cues i and i+1 merge, the loop skips i+1 and
                        // clears merged[i+2], so i+2 is next compared only with i+3.
                        if (merged[i] == false)
                        {
                            //If length of merged item is below MaxDuration ms
                            //and interval between two items is below DurationLines ms and if both texts together fit in CharsLimit
                            if (((ntime2 - ltime1) < Convert.ToInt32(Options.get("MaxDuration"))) && ((ntime1 - ltime2) < Convert.ToInt32(Options.get("DurationLines"))) && !is_big(i, (i + 1)))
                            {
                                merge(i);
                                merged[i + 1] = true;
                            }
                            else
                            {
                                just_add(i);
                                merged[i] = false;
                            }
                        }
                        else
                        {
                            merged[i + 1] = false;
                        }
                    }
                    else if (merged[i] == false)
                    {
                        just_add(i);
                    }
                    FrmMain.pbM.Value = i;
                }
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }
        /// <summary>
        /// Example: "01:02:03,456" gives 3600000 + 120000 + 3000 + 456 = 3723456.
        /// </summary>
        private int make_ms(String str)
        {
            int ms = 0;
            String[] time = str.Split(new String[] {":"}, StringSplitOptions.None);
            String[] msec = time[2].Split(new String[] {","}, StringSplitOptions.None);
            ms += Convert.ToInt16(time[0]) * 60 * 60 * 1000;
            ms += Convert.ToInt16(time[1]) * 60 * 1000;
            ms += Convert.ToInt16(msec[0]) * 1000;
            ms += Convert.ToInt16(msec[1]);
            return ms;
        }

        /// <summary>
        /// Builds one cue running from the start of cue i to the end of cue i+1, with the next free
        /// number.
        /// </summary>
        private void merge(int i)
        {
            String[] boxes_copy = (String[])boxes.Clone();
            String[] cati = boxes_copy[i].Split(new String[] { "\n" }, StringSplitOptions.None);
            String[] catn = boxes_copy[i + 1].Split(new String[] { "\n" }, StringSplitOptions.None);
            String[] timecati = cati[1].Split(new String[] { "-->" }, StringSplitOptions.None);
            String[] timecatn = catn[1].Split(new String[] { "-->" }, StringSplitOptions.None);
            String ntext = "";
            for (int j = 0; j < cati.Length; j++)
            {
                if (j > 1)
                {//remember that in our structure the first two lines of a box are not text so skip them
                    // Lines of the first cue stay on separate lines.
                    ntext += cati[j] + "\n";
                }
            }
            String ncatn = "";
            for (int j = 0; j < catn.Length; j++)
            {
                if (j > 1)
                {
                    // Lines of the second cue are joined by spaces into a single line.
                    ncatn += catn[j] + " ";
                }
            }
            String content = "";
            // With InsertDash True, a question followed by a reply not already starting with a dash
            // gets a dash prefixed on the reply line.
            if (is_last(cati, "?") && !is_first(catn, "-") && Options.get("InsertDash").Equals("True"))
            {
                // Example: "Where?" followed by "Here." becomes "Where?\n-Here.".
                content = (++index) + "\n" + timecati[0].Trim() + " --> " + timecatn[1].Trim() + "\n" + ntext.Trim() + "\n-" + ncatn.Trim() + "\n";
            }
            else
            {
                content = (++index) + "\n" + timecati[0].Trim() + " --> " + timecatn[1].Trim() + "\n" + ntext.Trim() + "\n" + ncatn.Trim() + "\n";
            }
            new_f += content + "\n";
        }

        /// <summary>
        /// Copies the timing line and text unchanged, replacing only the cue number.
        /// </summary>
        private void just_add(int i)
        {
            String[] lines = boxes[i].Split(new String[] { "\n" }, StringSplitOptions.None);
            String ntext = "";
            for (int j = 0; j < lines.Length; j++)
            {
                if (j > 0)
                {
                    ntext += lines[j] + "\n";
                }
            }
            new_f += (++index) + "\n" + ntext + "\n";
        }

        private Boolean is_last(String[] lines, String str)
        {
            String lastline = lines[lines.Length - 1];
            // Compares the final character of the trimmed last line.
            if (lastline.Trim().Substring((lastline.Trim().Length - 1), 1).Equals(str))
                return true;

            return false;
        }

        private Boolean is_first(String[] lines, String str)
        {
            // Index 2 is the first text line, after the number and timing lines.
            String firstline = lines[2];
            if (firstline.Trim().Substring(0, 1).Equals(str))
                return true;

            return false;
        }

        /// <summary>
        /// Returns true when the two cues' text, counted without line breaks, exceeds CharsLimit;
        /// e.g. 50 + 35 = 85 characters against 80 blocks the merge.
        /// </summary>
        private Boolean is_big(int i, int j)
        {
            String[] catL = boxes[i].Split(new String[] { "\n" }, StringSplitOptions.None);
            String[] catN = boxes[j].Split(new String[] { "\n" }, StringSplitOptions.None);
            String textL = "";
            for (int ii = 0; ii < catL.Length; ii++)
            {
                if (ii > 1)
                {
                    textL += catL[ii];
                }
            }
            String textN = "";
            for (int ii = 0; ii < catN.Length; ii++)
            {
                if (ii > 1)
                {
                    textN += catN[ii];
                }
            }
            if ((textL + textN).Length <= Convert.ToInt32(Options.get("CharsLimit")))
                return false;
            return true;
        }

        public String get_subtitle()
        {
            return new_f.Trim(); //no whitespace before the first item or after the last item
        }

        /// <summary>
        /// Clears output, input and numbering so the next file starts again from cue 1.
        /// </summary>
        public void reset_subtitle()
        {
            new_f = "";
            file_content = "";
            index = 0;
        }
    }
}
