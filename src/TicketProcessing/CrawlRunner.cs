using AnimatorExport;

namespace TicketProcessing
{
    /// <summary>
    /// The ticket service's handle on code crawls, made with the same client and session as its
    /// other step runners; it holds nothing, as the crawl steps themselves are CrawlTasks.RunCrawl.
    /// </summary>
    internal class CrawlRunner
    {
        internal CrawlRunner(IProcessingClient processingClient, IProjectSession projectSession)
        {
        }
    }
}
