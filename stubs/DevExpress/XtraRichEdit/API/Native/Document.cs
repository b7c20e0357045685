// Stand-in for DevExpress (not served by any registry here): the rich-edit document API over a RichTextBox.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DevExpress.XtraRichEdit.API.Native
{
    [Flags]
    public enum SearchOptions { None = 0, CaseSensitive = 1, WholeWord = 2 }

    public enum SearchDirection { Forward, Backward }

    public partial class DocumentPosition
    {
        private readonly int _pos;

        public DocumentPosition(int pos) { _pos = pos; }

        public int ToInt() => _pos;
    }

    public partial class DocumentRange
    {
        public DocumentRange(int start, int length)
        {
            Start = new DocumentPosition(start);
            End = new DocumentPosition(start + length);
            Length = length;
        }

        public DocumentPosition Start { get; }

        public DocumentPosition End { get; }

        public int Length { get; }
    }

    public partial class Paragraph
    {
        internal Paragraph(int index, DocumentRange range) { Index = index; Range = range; }

        public int Index { get; }

        public DocumentRange Range { get; }
    }

    public partial class ParagraphCollection : IEnumerable<Paragraph>
    {
        private readonly List<Paragraph> _items = new List<Paragraph>();

        internal ParagraphCollection(string text)
        {
            int start = 0;
            foreach (var p in text.Split('\n'))
            {
                _items.Add(new Paragraph(_items.Count, new DocumentRange(start, p.Length)));
                start += p.Length + 1;
            }
        }

        public int Count => _items.Count;

        public Paragraph this[int index] => _items[index];

        public IEnumerator<Paragraph> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public interface ISearchResult
    {
        DocumentRange CurrentResult { get; }

        bool FindNext();
    }

    public partial class Document
    {
        internal readonly RichTextBox Box;
        internal Func<string> GetRtf;
        internal Action<string> SetRtf;

        internal Document(RichTextBox box)
        {
            Box = box;
            GetRtf = () => DocumentFiles.FixMonoRtf(Box, Box.Rtf);
            SetRtf = rtf => { Box.Rtf = rtf; DocumentFiles.TrimLastPar(Box); };
        }

        public string Text => Box.Text;

        public void Replace(DocumentRange range, string text)
        {
            Box.Select(range.Start.ToInt(), range.Length);
            Box.SelectedText = text;
        }

        public string RtfText { get => GetRtf(); set => SetRtf(value); }

        /// <summary>
        /// Builds a new snapshot from Box.Text split on '\n' at each access, so it goes stale after
        /// edits, unlike the live paragraph collection in DevExpress.
        /// </summary>
        public ParagraphCollection Paragraphs => new ParagraphCollection(Box.Text);

        public DocumentRange Range => new DocumentRange(0, Box.TextLength);

        public DocumentRange CreateRange(int start, int length)
        {
            int total = Box.TextLength;
            start = Math.Max(0, Math.Min(start, total));
            return new DocumentRange(start, Math.Max(0, Math.Min(length, total - start)));
        }

        public DocumentRange CreateRange(DocumentPosition start, int length) => CreateRange(start.ToInt(), length);

        public DocumentPosition CaretPosition
        {
            get => new DocumentPosition(Box.SelectionStart);
            set => Box.Select(value.ToInt(), 0);
        }

        public DocumentRange Selection
        {
            get => new DocumentRange(Box.SelectionStart, Box.SelectionLength);
            set => Box.Select(value.Start.ToInt(), value.Length);
        }

        public string GetText(DocumentRange range)
        {
            var r = CreateRange(range.Start.ToInt(), range.Length);
            return Box.Text.Substring(r.Start.ToInt(), r.Length);
        }

        /// <summary>
        /// Returns nothing here, while DevExpress returns the range of the appended text; "\r\n" is
        /// cut to "\n" before insertion.
        /// </summary>
        public void AppendText(string text)
        {
            Box.Select(Box.TextLength, 0);
            Box.SelectedText = text.Replace("\r\n", "\n");
        }

        public void AppendRtfText(string rtf)
        {
            if (Box.TextLength > 0 && !Box.Text.EndsWith("\n"))
                AppendText("\n");
            Box.Select(Box.TextLength, 0);
            Box.SelectedRtf = rtf;
            DocumentFiles.TrimLastPar(Box);
        }

        public ISearchResult StartSearch(string text, SearchOptions options, SearchDirection direction, DocumentRange range)
            => new SearchResult(Box.Text, text ?? "", options, direction, CreateRange(range.Start.ToInt(), range.Length));

        /// <summary>
        /// Only suspends WinForms layout, so each edit still repaints; DevExpress defers document
        /// updates until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() => Box.SuspendLayout();

        public void EndUpdate() => Box.ResumeLayout();
    }

    internal class SearchResult : ISearchResult
    {
        private readonly Queue<int> _hits;
        private readonly int _length;

        internal SearchResult(string text, string find, SearchOptions options, SearchDirection direction, DocumentRange range)
        {
            _length = find.Length;
            var cmp = options.HasFlag(SearchOptions.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var hits = new List<int>();
            int end = range.End.ToInt();
            for (int at = range.Start.ToInt(); _length > 0 && (at = text.IndexOf(find, at, end - at, cmp)) >= 0; at++)
            {
                if (options.HasFlag(SearchOptions.WholeWord) && (IsWordChar(text, at - 1) || IsWordChar(text, at + _length)))
                    continue;
                hits.Add(at);
                at += _length - 1;
            }
            if (direction == SearchDirection.Backward)
                hits.Reverse();
            _hits = new Queue<int>(hits);
        }

        public DocumentRange CurrentResult { get; private set; }

        public bool FindNext()
        {
            CurrentResult = _hits.Count > 0 ? new DocumentRange(_hits.Dequeue(), _length) : null;
            return CurrentResult != null;
        }

        private static bool IsWordChar(string text, int i) => i >= 0 && i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_');
    }
}
