using Xunit;

// The engine stand-in's world is static: every test that uses Host runs in this one collection, one at a time.
[CollectionDefinition("Host", DisableParallelization = true)]
public class HostCollection {}
