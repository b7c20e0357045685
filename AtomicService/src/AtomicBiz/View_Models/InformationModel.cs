/*
 * Word and character totals returned by BookService.GetTotalWordCount.
 */
namespace AtomicBiz.View_Models
{
    public class InformationModel
    {
        public long WordCount { get; set; }

        public long CharacterCount { get; set; }
    }
}
