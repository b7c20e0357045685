// Stand-in for DevExpress (not served by any registry here): the windowless document server and the file formats.
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraRichEdit.API.Native;
using DocumentFormat.OpenXml.Packaging;
using OX = DocumentFormat.OpenXml;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { Undefined, PlainText, Rtf, Doc, OpenXml, OpenDocument }

    public partial class RichEditDocumentServer : IDisposable
    {
        private RichTextBox _box;
        private Document _document;

        public Document Document => _document ?? (_document = new Document(_box = DocumentFiles.NewBox()));

        public string Text { get => Document.Text; set => Document.Box.Text = value; }

        public string RtfText { get => Document.RtfText; set => Document.RtfText = value; }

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

        internal static readonly Font DocumentFont = new Font("Times New Roman", 12f);

        internal static RichTextBox NewBox() => new RichTextBox { Font = DocumentFont };

        internal static string FixMonoRtf(string rtf) => Regex.Replace(rtf, @"\\'([0-9A-F]{3,4})", m =>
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
                    if (bytes.Length >= 4 && bytes[0] == 0xD0 && bytes[1] == 0xCF && bytes[2] == 0x11 && bytes[3] == 0xE0)
                        throw new NotSupportedException(Path.GetFileName(fileName) + " is a Word 97-2003 binary file, which cannot be read: save it as .docx or .rtf and import that.");
                    var rtf = Encoding.Default.GetString(bytes);
                    if (rtf.TrimStart().StartsWith(@"{\rtf"))
                        doc.SetRtf(rtf);
                    else
                        throw new FormatException(Path.GetFileName(fileName) + " is not an RTF document.");
                    break;
                case DocumentFormat.OpenXml:
                    using (var word = WordprocessingDocument.Open(fileName, false))
                        doc.Box.Text = string.Join("\n", word.MainDocumentPart.Document.Body.Descendants<W.Paragraph>().Select(ParagraphText));
                    break;
                case DocumentFormat.OpenDocument:
                    using (var zip = ZipFile.OpenRead(fileName))
                    using (var s = zip.GetEntry("content.xml").Open())
                    {
                        XNamespace t = OdtText;
                        var body = XDocument.Load(s).Descendants(XName.Get("text", OdtOffice)).First();
                        doc.Box.Text = string.Join("\n", body.Descendants().Where(e => e.Name == t + "p" || e.Name == t + "h").Select(OdtText2));
                    }
                    break;
                default:
                    throw new NotSupportedException("Unsupported document format: " + Path.GetFileName(fileName));
            }
        }

        private static string ParagraphText(W.Paragraph p)
        {
            var sb = new StringBuilder();
            foreach (var e in p.Descendants())
            {
                if (e is W.Text txt) sb.Append(txt.Text);
                else if (e is W.TabChar) sb.Append('\t');
                else if (e is W.Break) sb.Append('\v');
            }
            return sb.ToString();
        }

        private static string OdtText2(XElement p)
        {
            var sb = new StringBuilder();
            foreach (var n in p.Nodes())
            {
                if (n is XText x) sb.Append(x.Value);
                else if (n is XElement e)
                {
                    switch (e.Name.LocalName)
                    {
                        case "s": sb.Append(' ', (int?)e.Attribute(XName.Get("c", OdtText)) ?? 1); break;
                        case "tab": sb.Append('\t'); break;
                        case "line-break": sb.Append('\v'); break;
                        case "p": case "h": case "note": break;
                        default: sb.Append(OdtText2(e)); break;
                    }
                }
            }
            return sb.ToString();
        }

        internal static void Save(Document doc, string fileName, DocumentFormat format)
        {
            if (format == DocumentFormat.Undefined)
                format = FormatOf(fileName);
            var paras = doc.Text.Split('\n');
            switch (format)
            {
                case DocumentFormat.PlainText:
                    File.WriteAllText(fileName, string.Join(Environment.NewLine, paras));
                    break;
                case DocumentFormat.Rtf:
                case DocumentFormat.Doc:
                    File.WriteAllText(fileName, doc.RtfText, Encoding.ASCII);
                    break;
                case DocumentFormat.OpenXml:
                    using (var word = WordprocessingDocument.Create(fileName, OX.WordprocessingDocumentType.Document))
                    {
                        word.AddMainDocumentPart().Document = new W.Document(new W.Body(paras.Select(p =>
                            new W.Paragraph(new W.Run(new W.Text(p) { Space = OX.SpaceProcessingModeValues.Preserve })))));
                    }
                    break;
                case DocumentFormat.OpenDocument:
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    using (var zip = ZipFile.Open(fileName, ZipArchiveMode.Create))
                    {
                        Entry(zip, "mimetype", "application/vnd.oasis.opendocument.text", CompressionLevel.NoCompression);
                        Entry(zip, "META-INF/manifest.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><manifest:manifest xmlns:manifest=\"urn:oasis:names:tc:opendocument:xmlns:manifest:1.0\" manifest:version=\"1.2\">" +
                            "<manifest:file-entry manifest:full-path=\"/\" manifest:media-type=\"application/vnd.oasis.opendocument.text\"/><manifest:file-entry manifest:full-path=\"content.xml\" manifest:media-type=\"text/xml\"/></manifest:manifest>", CompressionLevel.Optimal);
                        Entry(zip, "content.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?><office:document-content xmlns:office=\"" + OdtOffice + "\" xmlns:text=\"" + OdtText + "\" office:version=\"1.2\"><office:body><office:text>" +
                            string.Concat(paras.Select(p => "<text:p>" + SecurityElement.Escape(p).Replace("\t", "<text:tab/>").Replace("\v", "<text:line-break/>") + "</text:p>")) +
                            "</office:text></office:body></office:document-content>", CompressionLevel.Optimal);
                    }
                    break;
                default:
                    throw new NotSupportedException("Unsupported document format: " + Path.GetFileName(fileName));
            }
        }

        private static void Entry(ZipArchive zip, string name, string content, CompressionLevel level)
        {
            using (var w = new StreamWriter(zip.CreateEntry(name, level).Open(), new UTF8Encoding(false)))
                w.Write(content);
        }
    }
}
