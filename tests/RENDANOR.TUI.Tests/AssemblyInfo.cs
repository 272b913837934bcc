using Xunit;

// The program's parts reach their services through the process-wide service locator, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
