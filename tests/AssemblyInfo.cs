using Xunit;

// The engine stand-in keeps one scene and static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
