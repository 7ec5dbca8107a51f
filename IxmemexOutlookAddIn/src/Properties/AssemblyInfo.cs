using System.Runtime.CompilerServices;

// The save window's tests reach its internal classes.
[assembly: InternalsVisibleTo("AddInTests")]
