// The stand-in's host (data folder, network, UI thread) and the app's settings are process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
