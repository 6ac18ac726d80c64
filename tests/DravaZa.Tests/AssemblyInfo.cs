using Xunit;

// The serial IO gate (Serial.RunIO) is one per process, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
