/*
 * Callbacks through which a search reports progress and each found result.
 */
using AtomicBiz.View_Models;

namespace Scribbler.Code.Interfaces
{
    public interface IProgressView
    {
        void SearchProgress();
        void SearchResult(SearchItemViewModel result);
    }
}
