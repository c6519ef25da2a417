namespace C1.WPF.PdfViewer
{
	/// <summary>
	/// Represents an exception thrown when there is an error parsing a PDF document.
	/// </summary>
	public class PdfParserException : System.Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfParserException"/> class.
		/// </summary>
		/// <param name="message">The error message.</param>
		public PdfParserException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// Represents an exception thrown when a password-protected PDF needs a password.
	/// </summary>
	public class PdfPasswordException : PdfParserException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PdfPasswordException"/> class.
		/// </summary>
		/// <param name="message">The error message.</param>
		public PdfPasswordException(string message) : base(message)
		{
		}
	}
}
