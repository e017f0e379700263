using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("GALMEZO.Tests")]
