using Xunit;

// Each app test runs a device process and polls every 3 s; one at a time keeps the timing steady.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
