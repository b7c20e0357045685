using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Core.Common;

namespace Core.Engine
{
    public class PunctuationValidator
    {
        private static readonly (DocumentProperties Property, string Description, Regex Pattern)[] Rules =
        {
            (DocumentProperties.CurlyQuotes, "Curly quotes", new Regex("[“”]")),
            (DocumentProperties.StraightQuotes, "Straight quotes", new Regex("\"")),
            (DocumentProperties.CurlyApostrophes, "Curly apostrophes", new Regex("[‘’]")),
            (DocumentProperties.StraightApostrophy, "Straight apostrophes", new Regex("'")),
            (DocumentProperties.EmDash, "Em dashes", new Regex("—")),
            (DocumentProperties.EnDash, "En dashes", new Regex("–")),
            (DocumentProperties.Hyphen, "Hyphens used as dashes", new Regex(@"(?:^|\s)-+(?:\s|$)|--")),
            (DocumentProperties.ExclamationMark, "Exclamation marks", new Regex("!")),
            (DocumentProperties.ConsecutiveMarks, "Consecutive punctuation marks", new Regex(@"[!?,;:][!?,;:.]|[^.]\.[!?,;:]")),
            (DocumentProperties.ThreePeriods, "Three periods instead of an ellipsis", new Regex(@"\.\.\.")),
            (DocumentProperties.DoubleSpace, "Double spaces", new Regex("  ")),
            (DocumentProperties.SpaceBeforePunctuation, "Spaces before punctuation", new Regex(@"\s[,;:!?]|\s\.(?!\.)")),
            (DocumentProperties.SpaceBeforeDash, "Spaces before dashes", new Regex(@"\s[—–]")),
            (DocumentProperties.SemiColon, "Semicolons", new Regex(";")),
            (DocumentProperties.Colon, "Colons", new Regex(":"))
        };

        public List<PunctuationResult> PunctuationResultsList { get; private set; } = new List<PunctuationResult>();

        internal void Clear()
        {
            PunctuationResultsList = Rules.Select(r => new PunctuationResult { Property = r.Property, Description = r.Description }).ToList();
        }

        internal void Check(Sentence sentence, string scanText)
        {
            for (var i = 0; i < Rules.Length; i++)
            {
                if (Rules[i].Pattern.IsMatch(scanText))
                {
                    PunctuationResultsList[i].Results.Add(new PunctuationObj { Sentence = sentence });
                }
            }
        }

        internal void Finish()
        {
            PunctuationResultsList.RemoveAll(r => r.Count == 0);
        }
    }
}
