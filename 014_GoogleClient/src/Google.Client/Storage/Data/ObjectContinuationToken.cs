namespace JalvaDor.Google.Client.Storage.Data
{
    using System.Xml;
    using System.Xml.Schema;
    using Util;

    /// <summary>
    /// Represents a continuation token.
    /// </summary>
    public sealed class ObjectContinuationToken : ContinuationTokenBase, System.Xml.Serialization.IXmlSerializable
    {
        /// <summary>
        /// Stores the next marker.
        /// </summary>
        private string nextMarker;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectContinuationToken"/> class.
        /// </summary>
        public ObjectContinuationToken()
        {
        }

        /// <summary>
        /// Gets or sets the next marker.
        /// </summary>
        /// <value>The next marker.</value>
        public string NextMarker
        {
            get
            {
                return this.nextMarker;
            }

            set
            {
                this.nextMarker = value;
            }
        }

        /// <summary>
        /// Gets an XML schema describing the XML serialization of the <see cref="ObjectContinuationToken"/> object.
        /// </summary>
        /// <returns>Always null.</returns>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>
        /// Reads the contents of the continuation token from the XML representation of the object.
        /// </summary>
        /// <param name="reader">An <see cref="XmlReader"/> object that receives the continuation object data.</param>
        public void ReadXml(XmlReader reader)
        {
            ArgumentGuard.AssertNotNull("reader", reader);

            reader.MoveToContent();

            // IsEmptyElement must be read before ReadStartElement moves past the start tag. A
            // self-closing element has no end tag, so ReadEndElement would fail on it.
            var isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement();

            if (!isEmptyElement)
            {
                // The loop ends at the parent's end tag, which MoveToContent reports as
                // EndElement.
                while (reader.MoveToContent() == XmlNodeType.Element)
                {
                    // Only NextMarker may be empty, because WriteXml writes an empty string as a
                    // self-closing element. Any other empty child is rejected.
                    if (!reader.IsEmptyElement || reader.Name == GoogleCloudStorageConstants.NextMarker)
                    {
                        switch (reader.Name)
                        {
                            case Constants.TypeElement:
                                // The type value is consumed and ignored, so any type text is
                                // accepted.
                                reader.ReadElementContentAsString();
                                break;
                            case GoogleCloudStorageConstants.NextMarker:
                                this.NextMarker = reader.ReadElementContentAsString();
                                break;
                            case Constants.VersionElement:
                                var versionString = reader.ReadElementContentAsString();

                                // The version must match exactly. A token written by another
                                // format version is refused rather than read partially.
                                if (GoogleCloudStorageConstants.ContinuationTokenCurrentVersion != versionString)
                                {
                                    throw new XmlException(SR.ContinuationTokenVersionMismatch);
                                }

                                break;
                            default:
                                throw new XmlException(string.Format(SR.UnexpectedElement, reader.Name));
                        }
                    }
                    else
                    {
                        throw new XmlException(string.Format(SR.ExpectedNonEmptyElement, reader.Name));
                    }
                }

                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Writes the object state to an XML element for serialization.
        /// </summary>
        /// <param name="writer">An <see cref="XmlWriter"/> object that receives the continuation object data.</param>
        public void WriteXml(XmlWriter writer)
        {
            ArgumentGuard.AssertNotNull("writer", writer);
            // WriteXml writes the wrapper element itself. ReadXml consumes whatever start element
            // the reader is positioned on.
            writer.WriteStartElement(Constants.ContinuationElement);

            // Type and version
            writer.WriteElementString(Constants.TypeElement, GoogleCloudStorageConstants.LstClient);
            writer.WriteElementString(Constants.VersionElement, GoogleCloudStorageConstants.ContinuationTokenCurrentVersion);

            // Write out the next marker, if any.
            if (this.NextMarker != null)
            {
                // A null marker writes no element, so reading back leaves NextMarker null. An
                // empty string round-trips as an empty string.
                writer.WriteElementString(GoogleCloudStorageConstants.NextMarker, this.NextMarker);
            }

            writer.WriteEndElement();
        }
    }
}
