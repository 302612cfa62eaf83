// The Unity stand-in is one process-wide engine, as Unity is: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
