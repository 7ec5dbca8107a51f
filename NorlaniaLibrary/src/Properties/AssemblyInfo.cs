using System.Runtime.CompilerServices;

// The tests read the pages of a PrintableDocument.
[assembly: InternalsVisibleTo("LibraryTests")]
