using Xunit;

// The parts keep process-wide state (singletons, settings, the stand-in's address): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
