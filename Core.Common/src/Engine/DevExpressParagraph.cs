/*
 * Wraps the paragraphs of a DevExpress rich-edit Document as ISmartParagraph items for the
 * scanner. The constructor reads the paragraph's text once, so Text does not follow later edits to
 * the document. FromDocument makes one wrapper per paragraph, all sharing the same data item.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native;

namespace Core.Engine
{
    public class DevExpressParagraph : ISmartParagraph
    {
        public DevExpressParagraph(object dataItem, Paragraph paragraph, Document document)
        {
            DataItem = dataItem;
            Paragraph = paragraph;
            Document = document;
            Text = document.GetText(paragraph.Range);
        }

        public object DataItem { get; }

        public Paragraph Paragraph { get; }

        public Document Document { get; }

        public string Text { get; }

        public int Index => Paragraph.Index;

        public static List<ISmartParagraph> FromDocument(Document document, object dataItem)
        {
            return document.Paragraphs.Select(p => (ISmartParagraph)new DevExpressParagraph(dataItem, p, document)).ToList();
        }
    }
}
