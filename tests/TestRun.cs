// The framework's Host and the tester link are process-wide singletons: test classes run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
