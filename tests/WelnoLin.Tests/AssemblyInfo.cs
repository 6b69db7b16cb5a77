using Xunit;

// The app keeps static state (Application.Current, Settings, view-model Instances): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
