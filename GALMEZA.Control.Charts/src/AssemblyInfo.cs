using System.Runtime.CompilerServices;

// The K-line data classes are internal; the UI tests build bars through them.
[assembly: InternalsVisibleTo("UI.Tests")]
