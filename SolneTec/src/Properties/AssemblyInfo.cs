using System.Runtime.CompilerServices;

// The tests reach the internal Data and Crud classes.
[assembly: InternalsVisibleTo("SolneTecTests")]
[assembly: InternalsVisibleTo("BusinessLayerTests")]
[assembly: InternalsVisibleTo("ExportPrintingTests")]
[assembly: InternalsVisibleTo("InvoicingTests")]
