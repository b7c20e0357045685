// Stand-in for DevExpress (not served by any registry here): the windowless document server and the file formats.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraRichEdit.API.Native;
using DocumentFormat.OpenXml.Packaging;
using OX = DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;
using TextRun = System.Tuple<string, System.Drawing.FontStyle>;

namespace DevExpress.XtraRichEdit
{
    /// <summary>
    /// This enum names only six formats, unlike the DevExpress DocumentFormat, which also covers
    /// formats such as HTML and MHT.
    /// </summary>
    public enum DocumentFormat { Undefined, PlainText, Rtf, Doc, OpenXml, OpenDocument }

    public partial class RichEditDocumentServer : IDisposable
    {
        private RichTextBox _box;
        private Document _document;

        public Document Document => _document ?? (_document = new Document(_box = DocumentFiles.NewBox()));

        public string Text { get => Document.Text; set => Document.Box.Text = value; }

        public void CreateNewDocument() => Document.Box.Clear();

        public void LoadDocument(string fileName) => LoadDocument(fileName, DocumentFiles.FormatOf(fileName));

        public void LoadDocument(string fileName, DocumentFormat format) => DocumentFiles.Load(Document, fileName, format);

        public void SaveDocument(string fileName, DocumentFormat format) => DocumentFiles.Save(Document, fileName, format);

        public void Dispose() => _box?.Dispose();
    }

    internal static class DocumentFiles
    {
        private const string OdtText = "urn:oasis:names:tc:opendocument:xmlns:text:1.0";
        private const string OdtOffice = "urn:oasis:names:tc:opendocument:xmlns:office:1.0";
        private const string OdtStyle = "urn:oasis:names:tc:opendocument:xmlns:style:1.0";
        private const string OdtFo = "urn:oasis:names:tc:opendocument:xmlns:xsl-fo-compatible:1.0";
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        internal static readonly FieldInfo DocField = typeof(TextBoxBase).GetField("document", Members);

        internal static readonly Font DocumentFont = new Font("Times New Roman", 12f);

        internal static RichTextBox NewBox() => new RichTextBox { Font = DocumentFont };

        internal static string FixMonoRtf(RichTextBox box, string rtf)
        {
            var aligns = Paragraphs(box).Select(p => p.Item1).ToList();
            int k = -1;
            var last = HorizontalAlignment.Left;
            rtf = Regex.Replace(rtf, @"\\\\|\\pard?(?![a-z])", m =>
            {
                if (m.Value == @"\\" || (m.Value == @"\pard" && k >= 0) || ++k >= aligns.Count || aligns[k] == last)
                    return m.Value;
                last = aligns[k];
                return m.Value + @"\q" + "lrc"[(int)last];
            });
            return FixMonoChars(rtf);
        }

        private static string FixMonoChars(string rtf) => Regex.Replace(rtf, @"\\'([0-9A-F]{3,4})", m =>
        {
            var hex = m.Groups[1].Value;
            for (int n = hex.Length; n > 2; n--)
            {
                int v = Convert.ToInt32(hex.Substring(0, n), 16);
                if (v >= (n == 4 ? 0x1000 : 0x100) && (v < 0xE000 || v > 0xF8FF) && CharUnicodeInfo.GetUnicodeCategory((char)v) != UnicodeCategory.OtherNotAssigned)
                    return @"\u" + (short)v + "?" + hex.Substring(n);
            }
            return m.Value;
        });

        internal static object Get(object o, string name) => o.GetType().GetField(name, Members)?.GetValue(o) ?? o.GetType().GetProperty(name, Members)?.GetValue(o);

        internal static object GetLine(object doc, int i) => doc.GetType().GetMethod("GetLine", Members).Invoke(doc, new object[] { i });

        private static List<Tuple<HorizontalAlignment, List<TextRun>>> Paragraphs(RichTextBox box)
        {
            var doc = DocField.GetValue(box);
            var paras = new List<Tuple<HorizontalAlignment, List<TextRun>>>();
            bool start = true;
            for (int i = 1; i <= (int)Get(doc, "Lines"); i++)
            {
                var line = GetLine(doc, i);
                if (start)
                    paras.Add(Tuple.Create((HorizontalAlignment)Get(line, "alignment"), new List<TextRun>()));
                string text = Get(line, "text").ToString().TrimEnd('\r', '\n');
                for (var tag = Get(line, "tags"); tag != null; tag = Get(tag, "Next"))
                {
                    int from = (int)Get(tag, "Start") - 1, length = Math.Min((int)Get(tag, "Length"), text.Length - from);
                    if (length > 0)
                        Merge(paras[paras.Count - 1].Item2, Tuple.Create(text.Substring(from, length), ((Font)Get(tag, "Font")).Style));
                }
                start = Get(line, "ending").ToString() != "Wrap";
            }
            return paras;
        }

        private static List<TextRun> Merge(List<TextRun> runs, TextRun r)
        {
            if (runs.Count > 0 && runs[runs.Count - 1].Item2 == r.Item2)
                runs[runs.Count - 1] = Tuple.Create(runs[runs.Count - 1].Item1 + r.Item1, r.Item2);
            else if (r.Item1.Length > 0)
                runs.Add(r);
            return runs;
        }

        private static void SetRuns(Document doc, IEnumerable<IEnumerable<TextRun>> paragraphs)
        {
            var paras = paragraphs.Select(p => p.Aggregate(new List<TextRun>(), Merge)).ToList();
            var font = doc.Box.Font;
            doc.Box.Rtf = @"{\rtf1\ansi\deff0{\fonttbl{\f0 " + font.Name + @";}}\pard\plain\f0\fs" + (int)Math.Round(font.SizeInPoints * 2) + " " +
                string.Join(@"\par ", paras.Select(p => string.Concat(p.Select(r => (r.Item2.HasFlag(FontStyle.Bold) ? @"\b" : @"\b0") + (r.Item2.HasFlag(FontStyle.Italic) ? @"\i" : @"\i0") + (r.Item2.HasFlag(FontStyle.Underline) ? @"\ul " : @"\ul0 ") +
                    string.Concat(r.Item1.Select(c => c == '\\' || c == '{' || c == '}' ? @"\" + c : c == '\t' ? @"\tab " : c < 32 || c > 126 ? @"\u" + (short)c + "?" : c.ToString())))))) + "}";
            int at = 0;
            foreach (var p in paras)
            {
                foreach (var r in p)
                {
                    if (r.Item1.Length == 1)
                    {
                        doc.Box.Select(at, 1);
                        doc.Box.SelectionFont = new Font(font, r.Item2);
                    }
                    at += r.Item1.Length;
                }
                at++;
            }
        }

        internal static void TrimLastPar(RichTextBox box)
        {
            if (box.Text.EndsWith("\n"))
            {
                box.Select(box.TextLength - 1, 1);
                box.SelectedText = "";
            }
        }

        internal static DocumentFormat FormatOf(string fileName)
        {
            switch (Path.GetExtension(fileName).ToLowerInvariant())
            {
                case ".rtf": return DocumentFormat.Rtf;
                case ".txt": return DocumentFormat.PlainText;
                case ".docx": return DocumentFormat.OpenXml;
                case ".odt": return DocumentFormat.OpenDocument;
                case ".doc": return DocumentFormat.Doc;
                default: return DocumentFormat.Undefined;
            }
        }

        internal static void Load(Document doc, string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Undefined)
                format = FormatOf(fileName);
            switch (format)
            {
                case DocumentFormat.PlainText:
                    doc.Box.Text = File.ReadAllText(fileName).Replace("\r\n", "\n").Replace('\r', '\n');
                    break;
                case DocumentFormat.Rtf:
                case DocumentFormat.Doc:
                    var bytes = File.ReadAllBytes(fileName);
                    // A Word 97-2003 binary file throws NotSupportedException in this stub, and
                    // the Doc case accepts only RTF content, unlike DevExpress, which reads binary
                    // .doc files.
                    if (bytes.Length >= 4 && bytes[0] == 0xD0 && bytes[1] == 0xCF && bytes[2] == 0x11 && bytes[3] == 0xE0)
                        throw new NotSupportedException(Path.GetFileName(fileName) + " is a Word 97-2003 binary file, which cannot be read: save it as .docx or .rtf and import that.");
                    var rtf = Encoding.Default.GetString(bytes);
                    if (rtf.TrimStart().StartsWith(@"{\rtf"))
                        doc.SetRtf(rtf);
                    else
                        throw new FormatException(Path.GetFileName(fileName) + " is not an RTF document.");
                    break;
                case DocumentFormat.OpenXml:
                    // Only paragraph text, tabs, line breaks and bold, italic and underline come
                    // through from a .docx here, unlike DevExpress, which also imports fonts,
                    // sizes, alignment, tables and images.
                    using (var word = WordprocessingDocument.Open(fileName, false))
                        SetRuns(doc, word.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(p => p.Descendants<W.Run>().Select(r => Tuple.Create(RunText(r), RunStyle(r.RunProperties)))));
                    break;
                case DocumentFormat.OpenDocument:
                    // ODT loading keeps only the same text and bold, italic and underline styling,
                    // unlike DevExpress, which imports the document's full formatting.
                    using (var zip = ZipFile.OpenRead(fileName))
                    using (var s = zip.GetEntry("content.xml").Open())
                    {
                        XNamespace t = OdtText, st = OdtStyle, fo = OdtFo;
                        var content = XDocument.Load(s, LoadOptions.PreserveWhitespace);
                        var styles = new Dictionary<string, FontStyle>();
                        foreach (var x in content.Descendants(st + "text-properties"))
                            styles[(string)x.Parent.Attribute(st + "name") ?? ""] = ((string)x.Attribute(fo + "font-weight") == "bold" ? FontStyle.Bold : 0) |
                                ((string)x.Attribute(fo + "font-style") == "italic" ? FontStyle.Italic : 0) | (((string)x.Attribute(st + "text-underline-style") ?? "none") != "none" ? FontStyle.Underline : 0);
                        var body = content.Descendants(XName.Get("text", OdtOffice)).First();
                        SetRuns(doc, body.Descendants().Where(e => e.Name == t + "p" || e.Name == t + "h").Select(p => OdtRuns(p, OdtStyleOf(p, styles, 0), styles)));
                    }
                    break;
                default:
                    throw new NotSupportedException("Unsupported document format: " + Path.GetFileName(fileName));
            }
        }

        private static FontStyle RunStyle(W.RunProperties rp) => (IsOn(rp?.Bold) ? FontStyle.Bold : 0) | (IsOn(rp?.Italic) ? FontStyle.Italic : 0) |
            (rp?.Underline != null && rp.Underline.Val?.Value != W.UnderlineValues.None ? FontStyle.Underline : 0);

        private static bool IsOn(W.OnOffType o) => o != null && (o.Val == null || o.Val.Value);

        private static string RunText(W.Run r)
        {
            var sb = new StringBuilder();
            foreach (var e in r.Descendants())
            {
                if (e is W.Text txt) sb.Append(txt.Text);
                else if (e is W.TabChar) sb.Append('\t');
                else if (e is W.Break) sb.Append('\v');
            }
            return sb.ToString();
        }

        private static FontStyle OdtStyleOf(XElement e, Dictionary<string, FontStyle> styles, FontStyle style) =>
            styles.TryGetValue((string)e.Attribute(XName.Get("style-name", OdtText)) ?? "", out var s) ? style | s : style;

        private static IEnumerable<TextRun> OdtRuns(XElement p, FontStyle style, Dictionary<string, FontStyle> styles)
        {
            foreach (var n in p.Nodes())
            {
                if (n is XText x) yield return Tuple.Create(x.Value, style);
                else if (n is XElement e)
                {
                    switch (e.Name.LocalName)
                    {
                        case "s": yield return Tuple.Create(new string(' ', (int?)e.Attribute(XName.Get("c", OdtText)) ?? 1), style); break;
                        case "tab": yield return Tuple.Create("\t", style); break;
                        case "line-break": yield return Tuple.Create("\v", style); break;
                        case "p": case "h": case "note": break;
                        default: foreach (var r in OdtRuns(e, OdtStyleOf(e, styles, style), styles)) yield return r; break;
                    }
                }
            }
        }

        internal static void Save(Document doc, string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Undefined)
                format = FormatOf(fileName);
            switch (format)
            {
                case DocumentFormat.PlainText:
                    File.WriteAllText(fileName, doc.Text.Replace("\n", Environment.NewLine));
                    break;
                case DocumentFormat.Rtf:
                case DocumentFormat.Doc:
                    // Saving as Doc writes RTF text in this stub, unlike DevExpress, which writes
                    // a Word 97-2003 binary file.
                    File.WriteAllText(fileName, doc.RtfText, Encoding.ASCII);
                    break;
                case DocumentFormat.OpenXml:
                    using (var word = WordprocessingDocument.Create(fileName, OX.WordprocessingDocumentType.Document))
                    {
                        // The .docx written here holds only paragraphs of runs with bold, italic
                        // and underline, and it drops the paragraph alignment, unlike DevExpress,
                        // which saves full formatting.
                        word.AddMainDocumentPart().Document = new W.Document(new W.Body(Paragraphs(doc.Box).Select(p => new W.Paragraph(p.Item2.Select(r => new W.Run(
                            new W.RunProperties { Bold = r.Item2.HasFlag(FontStyle.Bold) ? new W.Bold() : null, Italic = r.Item2.HasFlag(FontStyle.Italic) ? new W.Italic() : null, Underline = r.Item2.HasFlag(FontStyle.Underline) ? new W.Underline { Val = W.UnderlineValues.Single } : null },
                            new W.Text(r.Item1) { Space = OX.SpaceProcessingModeValues.Preserve }))))));
                    }
                    break;
                case DocumentFormat.OpenDocument:
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    // The ODT package gets only mimetype, manifest.xml and content.xml, with no
                    // styles or alignment, unlike DevExpress, which writes a fully formatted
                    // OpenDocument file.
                    using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
                    {
                        Entry(zip, "mimetype", "application/vnd.oasis.opendocument.text", CompressionLevel.NoCompression);
                        Entry(zip, "META-INF/manifest.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">" +
                            "<manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/><manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/></manifest:manifest>", CompressionLevel.Optimal);
                        Entry(zip, "content.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-content xmlns:office=\"" + OdtOffice + "\" xmlns:text=\"" + OdtText + "\" xmlns:style=\"" + OdtStyle + "\" xmlns:fo=\"" + OdtFo + "\" office:version=\"1.2\"><office:automatic-styles>" +
                            string.Concat(Enumerable.Range(1, 7).Select(n => "<style:style style:name=\"T" + n + "\" style:family=\"text\"><style:text-properties" + ((n & 1) != 0 ? " fo:font-weight=\"bold\"" : "") + ((n & 2) != 0 ? " fo:font-style=\"italic\"" : "") +
                                ((n & 4) != 0 ? " style:text-underline-style=\"solid\" style:text-underline-width=\"auto\" style:text-underline-color=\"font-color\"" : "") + "/></style:style>")) + "</office:automatic-styles><office:body><office:text>" +
                            string.Concat(Paragraphs(doc.Box).Select(p => "<text:p>" + string.Concat(p.Item2.Select(OdtRun)) + "</text:p>")) +
                            "</office:text></office:body></office:document-content>", CompressionLevel.Optimal);
                    }
                    break;
                default:
                    throw new NotSupportedException("Unsupported document format: " + Path.GetFileName(fileName));
            }
        }

        private static string OdtRun(TextRun r)
        {
            string text = SecurityElement.Escape(r.Item1).Replace("\t", "<text:tab/>").Replace("\v", "<text:line-break/>");
            int n = (int)r.Item2 & 7;
            return n == 0 ? text : "<text:span text:style-name=\"T" + n + "\">" + text + "</text:span>";
        }

        private static void Entry(ZipArchive zip, string name, string content, CompressionLevel level)
        {
            using (var w = new StreamWriter(zip.CreateEntry(name, level).Open(), new UTF8Encoding(false)))
                w.Write(content);
        }
    }
}
