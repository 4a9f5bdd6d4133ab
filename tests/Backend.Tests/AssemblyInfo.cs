using Xunit;

// All tests share the SQLite file under the working directory, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
