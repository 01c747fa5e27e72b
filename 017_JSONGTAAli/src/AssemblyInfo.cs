using System.Runtime.CompilerServices;

// the Ali tests run the batch edit's models (internal) on a product as the batch-edit window runs them
[assembly: InternalsVisibleTo("Ali.Tests")]
