/*
 * One day of work statistics for display. The static Type, shared by every instance, selects
 * whether DisplayTotalWordCount shows the words written that day, the time worked or the running
 * total.
 */
using System;

namespace AtomicBiz.View_Models
{
    public enum StatsType
    {
        Daily,
        Duration,
        Cumulative
    }

    public class DailyStatsViewModel
    {
        public static StatsType Type { get; set; } = StatsType.Daily;

        public DateTime Date { get; set; }

        public long DocWordCount { get; set; }

        public long DocCharacterCount { get; set; }

        public long FragmentsWordCount { get; set; }

        public long FragmentsCharacterCount { get; set; }

        public long SecondsWorked { get; set; }

        public long WordsWritten { get; set; }

        public long TotalWordCount => DocWordCount + FragmentsWordCount;

        /// <summary>
        /// Duration shows as h:mm:ss, e.g. 3725 seconds gives "1:02:05". Word counts are
        /// digit-grouped with "n0".
        /// </summary>
        public string DisplayTotalWordCount => Type == StatsType.Duration ? TimeSpan.FromSeconds(SecondsWorked).ToString(@"h\:mm\:ss")
            : (Type == StatsType.Daily ? WordsWritten : TotalWordCount).ToString("n0");
    }
}
