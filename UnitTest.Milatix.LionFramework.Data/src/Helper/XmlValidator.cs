using System.Diagnostics;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Milatix.LionFramework.Data.Trdp;

namespace UnitTest.Milatix.LionFramework.Data.Trdp.Helper
{
    /// <summary>
    /// The XSD validator provides methods to check the validity of XML via XSD.
    /// </summary>
    public static class XmlValidator
    {
        #region Methods

        /// <summary>
        /// Validates the specified XML structure.
        /// </summary>
        /// <param name="path">Path of the XML file.</param>
        public static void Validate(string path)
        {
            using (StreamReader sr = new StreamReader(path))
            {
                Validate(sr);
            }
        }

        /// <summary>
        /// Validates the XML string structure.
        /// </summary>
        /// <param name="streamReader">The stream reader of the xml content.</param>
        public static void Validate(StreamReader streamReader)
        {
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            // The relative path resolves against the current working directory, so the schema file
            // has to be deployed with the tests.
            schemaSet.Add(null, @"Schema/T2292_TRDP_configuration.xsd");

            Validate(streamReader, schemaSet);
        }

        /// <summary>
        /// Validates the specified XML structure.
        /// </summary>
        /// <param name="streamReader">The stream reader of the xml content.</param>
        /// <param name="xmlSchemaSet">The XML schema set.</param>
        public static void Validate(StreamReader streamReader, XmlSchemaSet xmlSchemaSet)
        {
            // Precompile the schema on set
            if (!xmlSchemaSet.IsCompiled)
            {
                // Compiling first makes errors in the schema itself show up here, before any
                // document is read.
                xmlSchemaSet.Compile();
            }

            // Create settings object and add compiled set to it and validate it
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.Schemas.Add(xmlSchemaSet);
            settings.ValidationType = ValidationType.Schema;
            // Schemas declared inside the document are applied as well as the given set.
            settings.ValidationFlags |= XmlSchemaValidationFlags.ProcessInlineSchema;
            settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            // With a handler attached, validation problems are passed to the handler and written
            // to the trace instead of being thrown. As a result, invalid XML does not fail the
            // call.
            settings.ValidationEventHandler += new ValidationEventHandler(XmlReaderSettings_ValidationEventHandler);
            using (XmlReader reader = XmlReader.Create(streamReader, settings))
            {
                // Validation happens only while nodes are read, so the entire document has to be
                // consumed.
                while (reader.Read())
                {
                    // Empty loop to read through entire Xml file.
                }
            }
        }

        /// <summary>
        /// Handles the ValidationEventHandler event of the XmlReaderSettings control.
        /// Writes the validation message to the trace.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="System.Xml.Schema.ValidationEventArgs"/> instance containing the event data.</param>
        private static void XmlReaderSettings_ValidationEventHandler(object sender, ValidationEventArgs args)
        {
            if (args.Severity == XmlSeverityType.Warning)
            {
                // Warnings are raised, for example, when an element has no matching schema
                // declaration.
                Trace.WriteLine("\tWarning: Matching schema not found.  No validation occurred. " + args.Message);
            }
            else
            {
                Trace.WriteLine("\tValidation error: " + args.Message);
            }
        }

        #endregion
    }
}
