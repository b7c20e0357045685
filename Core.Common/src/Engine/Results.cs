using System.Collections.Generic;
using Core.Common;

namespace Core.Engine
{
    public interface ISmartParagraph
    {
        string Text { get; }

        int Index { get; }
    }

    public class ParagraphInfo
    {
        public ISmartParagraph Paragraph { get; set; }

        public string Fragment { get; set; }

        public string Text => Paragraph.Text;

        public int Position => Paragraph.Index + 1;
    }

    public class CountStruct
    {
        public string Word1 { get; set; }

        public List<ParagraphInfo> ParagraphList { get; } = new List<ParagraphInfo>();

        public int Count => ParagraphList.Count;
    }

    public class DataList : List<CountStruct>
    {
        public CountStruct GetItem(int index)
        {
            return index >= 0 && index < Count ? this[index] : null;
        }
    }

    public class Sentence
    {
        public ISmartParagraph Paragraph { get; set; }

        public string TheSentence { get; set; }

        public int Words { get; set; }
    }

    public class SentenceLength
    {
        public string Length { get; set; }

        public List<Sentence> Sentences { get; } = new List<Sentence>();

        public int Count => Sentences.Count;
    }

    public class PunctuationObj
    {
        public ISmartParagraph Paragraph => Sentence.Paragraph;

        public Sentence Sentence { get; set; }

        public string TheSentence => Sentence.TheSentence;
    }

    public class PunctuationResult
    {
        public DocumentProperties Property { get; set; }

        public string Description { get; set; }

        public List<PunctuationObj> Results { get; } = new List<PunctuationObj>();

        public int Count => Results.Count;

        public List<PunctuationObj> GetResultsList()
        {
            return Results;
        }
    }
}
