// Tests change the console, environment variables and settings files: run them one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
