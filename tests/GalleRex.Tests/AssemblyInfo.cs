// The jobs share the process environment (folders, the cache file next to the program, the Web API
// status cached per process), so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
