/*
 * Reads and writes the small key/value file that describes a book: its name, word count and
 * last-modified time, one "key<delimiter>value" line each.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Core.Common;

namespace AtomicBiz
{
    public class AtomicFile
    {
        public string FileName { get; set; }

        public string BookName { get; set; }

        public long WordCount { get; set; }

        public DateTime DateModified { get; set; }

        public static AtomicFile Read(string fileName)
        {
            // Each line splits at the first delimiter only, so a value may contain the delimiter.
            // Lines without one are dropped, and for a repeated key the first value wins.
            var values = File.ReadAllLines(fileName).Select(l => l.Split(new[] { AtomicConst.Delim }, 2, StringSplitOptions.None))
                .Where(v => v.Length == 2).GroupBy(v => v[0]).ToDictionary(g => g.Key, g => g.First()[1]);
            values.TryGetValue("BookName", out var name);
            values.TryGetValue("WordCount", out var words);
            values.TryGetValue("DateModified", out var date);
            // A missing or unparsable number becomes 0. The date is read as UTC ticks.
            long.TryParse(words, out var wordCount);
            long.TryParse(date, out var ticks);
            return new AtomicFile { FileName = fileName, BookName = name ?? "", WordCount = wordCount, DateModified = new DateTime(ticks, DateTimeKind.Utc) };
        }

        public void Write()
        {
            GeneralHelper.WriteFile(new List<string> { "BookName" + AtomicConst.Delim + BookName, "WordCount" + AtomicConst.Delim + WordCount,
                "DateModified" + AtomicConst.Delim + DateModified.Ticks }, FileName);
        }
    }
}
