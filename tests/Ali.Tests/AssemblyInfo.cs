using Xunit;

// The tests share the stand-in's fixed port, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
