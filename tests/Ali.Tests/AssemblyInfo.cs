using Xunit;

// The tests share the stand-in's port and the program's static state, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
