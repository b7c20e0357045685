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

        public override string ToString() => _pos.ToString();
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
            GetRtf = () => DocumentFiles.FixMonoRtf(Box.Rtf);
            SetRtf = rtf => { Box.Rtf = rtf; DocumentFiles.TrimLastPar(Box); };
        }

        public string Text => Box.Text;

        public string RtfText { get => GetRtf(); set => SetRtf(value); }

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
            => new SearchResult(Box.Text, text, options, direction, CreateRange(range.Start.ToInt(), range.Length));

        public void BeginUpdate() => Box.SuspendLayout();

        public void EndUpdate() => Box.ResumeLayout();
    }

    internal class SearchResult : ISearchResult
    {
        private readonly string _text, _find;
        private readonly SearchOptions _options;
        private readonly bool _back;
        private readonly int _start, _end;
        private int _next;

        internal SearchResult(string text, string find, SearchOptions options, SearchDirection direction, DocumentRange range)
        {
            _text = text;
            _find = find ?? "";
            _options = options;
            _back = direction == SearchDirection.Backward;
            _start = range.Start.ToInt();
            _end = range.End.ToInt();
            _next = _back ? _end - _find.Length : _start;
        }

        public DocumentRange CurrentResult { get; private set; }

        public bool FindNext()
        {
            CurrentResult = null;
            var cmp = _options.HasFlag(SearchOptions.CaseSensitive) ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            while (_find.Length > 0 && _next >= _start && _next + _find.Length <= _end)
            {
                int at = _back ? _text.LastIndexOf(_find, _next + _find.Length - 1, _next + _find.Length - _start, cmp)
                               : _text.IndexOf(_find, _next, _end - _next, cmp);
                if (at < 0)
                    break;
                _next = _back ? at - 1 : at + 1;
                if (_options.HasFlag(SearchOptions.WholeWord) && (IsWordChar(at - 1) || IsWordChar(at + _find.Length)))
                    continue;
                _next = _back ? at - _find.Length : at + _find.Length;
                CurrentResult = new DocumentRange(at, _find.Length);
                return true;
            }
            _next = -1;
            return false;
        }

        private bool IsWordChar(int i) => i >= 0 && i < _text.Length && (char.IsLetterOrDigit(_text[i]) || _text[i] == '_');
    }
}
