using Xunit;

// The game's scripts keep their events and singletons in static state, as in Unity: one scene at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
