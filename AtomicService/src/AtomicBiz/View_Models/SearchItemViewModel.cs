/*
 * One search hit: its item, paragraph index, offset within that paragraph, and the paragraph's
 * text.
 */
namespace AtomicBiz.View_Models
{
    public class SearchItemViewModel
    {
        public TreeItemViewModel TreeItem { get; set; }

        public int ParagraphId { get; set; }

        public int StartInParagraph { get; set; }

        public string SearchValue { get; set; }

        public string Text { get; set; }

        public string Caption => TreeItem?.Caption;
    }
}
