using System.Runtime.CompilerServices;

// the start tests run the login's account check (BasicLogin, internal) as the login dialog does
[assembly: InternalsVisibleTo("Start.Tests")]
