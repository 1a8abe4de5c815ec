using Xunit;

// The engine, the old settings store and the view models are process-wide static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
