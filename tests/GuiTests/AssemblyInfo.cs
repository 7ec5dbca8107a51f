using Xunit;

// The controls share static icons and fonts, and WinForms wants one thread at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
