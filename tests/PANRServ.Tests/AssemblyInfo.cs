using Xunit;

// The program keeps its state in statics (the form, the cache, the ring queue), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
