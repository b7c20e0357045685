// Stand-in for DevExpress (not served by any registry here): replacing a range of a document's text, as Scribbler's auto-correct needs.
namespace DevExpress.XtraRichEdit.API.Native
{
    public partial class Document
    {
        public void Replace(DocumentRange range, string text)
        {
            Box.Select(range.Start.ToInt(), range.Length);
            Box.SelectedText = text;
        }
    }
}
