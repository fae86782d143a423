/*
 * Queue contract that takes job ids one at a time and yields them as an async sequence. The enum
 * lists the scan job states.
 */
using System.Collections.Generic;
using System.Threading;

namespace Talrinix.Optimizely.AIAssistant.Services;

public interface ISeoScanQueue
{
    void Enqueue(string jobId);

    IAsyncEnumerable<string> DequeueAllAsync(CancellationToken cancellationToken);
}

public enum SeoScanJobStatus
{
    Queued,
    Running,
    Completed,
    Cancelled,
    Failed
}
