/*
 * Holds the merger's settings as string pairs in static dictionaries, so every class reads the
 * same values. Building an instance fills the hard-coded defaults, then overlays any non-empty
 * values read through ZSettings from options.xml. Because defaults is assigned only in the
 * constructor, an Options object must be created before get or get_defaults is called.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZSettings;

namespace SubtitleMerger.classes
{
    public class Options
    {
        public static String file_path = "options.xml";
        public static Dictionary<String, String> options = new Dictionary<string,string>();
        /// <summary>
        /// Keys listed here are the only ones the constructor looks up in options.xml.
        /// </summary>
        private static Dictionary<String, String> defaults;

        public Options()
        {
            defaults = new Dictionary<string, string>();
            defaults.Add("MaxDuration", "4000");
            defaults.Add("DurationLines", "1000");
            defaults.Add("CharsLimit", "80");
            defaults.Add("FileSufix", "_merged");
            defaults.Add("InsertDash", "True");
            defaults.Add("RemoveItalic", "True");

            if(File.Exists(file_path))
            {
                ZSettings.ZSettings settings = new ZSettings.ZSettings(file_path);
                settings.ReadDocument();


                Dictionary<String, String> saved_options = new Dictionary<string, string>();
                // Only the default keys are read, so extra entries in the file are ignored.
                foreach(String key in defaults.Keys)
                {
                    if(!settings.getValue(key).Equals(String.Empty))
                    {
                        saved_options[key] = settings.getValue(key);
                    }
                }
                // The whole dictionary is replaced, discarding any values put there earlier by
                // set.
                options = saved_options;
            }

            // When nothing usable was saved, options starts as a copy of the defaults, so set
            // leaves the defaults alone.
            if(options.Count == 0)
            {
                options = new Dictionary<string, string>(defaults);
            }
        }

        /// <summary>
        /// A key that was never saved, or was saved empty, falls back to its default.
        /// </summary>
        public static String get(String key)
        {
            if (options.ContainsKey(key))
                return options[key];
            else
                return defaults[key];
        }

        /// <summary>
        /// Writes only to the in-memory dictionary; a later constructor run reloads from the file
        /// and overwrites it.
        /// </summary>
        public static void set(String key, String value)
        {
            options[key] = value;
        }

        /// <summary>
        /// Returns the hard-coded value even after set, e.g. "4000" for MaxDuration.
        /// </summary>
        public static String get_defaults(String key)
        {
            return defaults[key];
        }
    }
}
