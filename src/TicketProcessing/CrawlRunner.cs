using AnimatorExport;

namespace TicketProcessing
{
    /// <summary>
    /// The ticket service's handle on code crawls, made with the same client and session as its
    /// other step runners; the crawl steps themselves are CrawlTasks.RunCrawl.
    /// </summary>
    internal class CrawlRunner
    {
        private readonly IProcessingClient processingClient;
        private readonly IProjectSession projectSession;

        internal CrawlRunner(IProcessingClient processingClient, IProjectSession projectSession)
        {
            this.processingClient = processingClient;
            this.projectSession = projectSession;
        }
    }
}
