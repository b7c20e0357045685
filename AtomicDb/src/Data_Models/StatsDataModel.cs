/*
 * Carries one date's word and character counts for the document and for fragments, plus the
 * seconds worked.
 */
using System;

namespace AtomicDb.Data_Models
{
    public class StatsDataModel
    {
        public DateTime Date { get; set; }

        public long DocWordCount { get; set; }

        public long DocCharacterCount { get; set; }

        public long FragmentsWordCount { get; set; }

        public long FragmentsCharacterCount { get; set; }

        public long SecondsWorked { get; set; }

    }
}
