using System.Runtime.CompilerServices;

// the parser tests reach the internal parser classes
[assembly: InternalsVisibleTo("PdfViewer.Tests")]
