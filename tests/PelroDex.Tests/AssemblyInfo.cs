using Xunit;

// The app keeps its state in statics (the database, the sign-in, the server version), so the
// tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
