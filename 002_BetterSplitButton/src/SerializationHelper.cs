using System;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

internal static class SerializationHelper
{
	#region Images

	// to Base64 string
	public static string ImageToBase64(Image image, System.Drawing.Imaging.ImageFormat format)
	{
		// The format is checked before the image, so a null format throws even for a null image.
		Guard.RequireNotNull(format, "format");

		// A null image gives an empty string, which Base64ToImage turns back into null.
		if (image == null)
			return string.Empty;

		using (MemoryStream stream = new System.IO.MemoryStream())
		{
			// Convert Image to byte[]
			image.Save(stream, format);

			using (stream) {
				Byte[] imageBytes = stream.ToArray();
		
				stream.Close();
		
				// Convert byte[] to Base64 String
				return Convert.ToBase64String(imageBytes);
			}
		}
	}

	// from Base64 string
	public static Image Base64ToImage(string base64String)
	{
		Guard.RequireNotNull(base64String, "base64String");

		// The empty string is allowed and means no image. Only a non-empty string must be valid
		// Base64.
		if (base64String.Length != 0)
			Guard.RequireBase64String(base64String, "base64String");

		if (base64String.Length == 0)
			return null;

		// Convert Base64 String to byte[]
		Image image = null;
		byte[] imageBytes = Convert.FromBase64String(base64String);
		
		// The stream is left open: the image reads from it for as long as the image lives
		MemoryStream stream = new System.IO.MemoryStream(imageBytes, 0, imageBytes.Length);
		{
			// Write byte[] to Stream
			stream.Write(imageBytes, 0, imageBytes.Length);
			// back to the start, for the image to load from
			stream.Position = 0;

			// Convert Stream to Image
			image = Image.FromStream(stream);
		}

		return image;
	}

	#endregion

	#region Binary data

	// from binary data
	public static object DeserializeBinary(byte[] buffer)
	{
		if (buffer == null || buffer.Length == 0)
			return null;

		object data;

		// Allocate a memory stream
		using (MemoryStream stream = new System.IO.MemoryStream(buffer)) {
			// Read the data and return it
			var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
			data = binaryFormatter.Deserialize(stream);

			stream.Close();
		}

		return data;
	}

	// to binary data
	public static byte[] SerializeBinary(object data)
	{
		// An object whose type is not serializable gives an empty array rather than an error.
		// DeserializeBinary reads that back as null.
		if (data == null || !data.GetType().IsSerializable)
			return new byte[0];

		byte[] buffer;

		// Allocate a memory stream
		using (MemoryStream stream = new System.IO.MemoryStream() ) {
			// Declare the binary formatter
			var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() ;

			// Use the binary formatter's Serialize method to
			// write the object into the stream
			binaryFormatter.Serialize(stream, data);

			// Copy the stream's contents to the byte array
			buffer = stream.ToArray();
			stream.Close();
		}

		return buffer;
	}

	#endregion

	#region Extra Xml deserialization

	// overload of ReadElementOrDefault that defaults objectIfNotFound to the type's default value
	public static TT ReadElement<TT>(XmlReader reader, string elementName)
	{
		return SerializationHelper.ReadElementOrDefault<TT>(reader, elementName, default(TT));
	}

	// Deserializes the XmlReader into a managed object of type TT
	public static TT ReadElementOrDefault<TT>(XmlReader reader, string elementName, TT objectIfNotFound)
	{
		Guard.RequireNotNull(reader, "reader");
		Guard.RequireNonEmpty(elementName, "elementName");

		// The reader must already sit on the start of elementName.
		if (!reader.Name.Equals(elementName, StringComparison.Ordinal))
			throw new System.Runtime.Serialization.SerializationException(
				string.Format("SR.Serialization_Node_Invalid", reader.Name, elementName));

		object deserializedObject;

		// Every branch leaves the reader past this element, so the next element can be read at
		// once.
		if (reader.IsEmptyElement) {
			deserializedObject = null;
			reader.Read();
		} else {
			reader.ReadStartElement();
			// The two branches mirror what WriteObjectElement emits: a child element for
			// XmlSerializer, or Base64 text for the binary formatter.
			if (reader.NodeType == XmlNodeType.Element) {
				// This is captured before Deserialize, which moves the reader.
				bool isEmptyElement = reader.IsEmptyElement;
				deserializedObject = new XmlSerializer(typeof(TT)).Deserialize(reader);
				if (isEmptyElement)
					reader.Read();
			} else if (reader.NodeType == XmlNodeType.Text) {
				// deserialize using the binary formatter
				byte[] buffer = Convert.FromBase64String(reader.ReadContentAsString());
				var stream = new MemoryStream(buffer);
				var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() ;
				deserializedObject = binaryFormatter.Deserialize(stream);
				stream.Close();
				stream.Dispose();
			} else {
				deserializedObject = null;
			}
			reader.ReadEndElement();
		}

		// Null from any branch yields objectIfNotFound. A stored object of another type makes the
		// cast throw.
		return (deserializedObject != null) ? (TT)deserializedObject : objectIfNotFound;
	}

	#endregion

	#region Extra Xml serialization

	// Serializes an arbitrary managed object into an XmlNode
	public static void WriteObjectElement(XmlWriter writer, string elementName, object dataObject)
	{
		Guard.RequireNotNull(writer, "writer");
		Guard.RequireNonEmpty(elementName, "elementName");

		byte[] buffer = null;

		writer.WriteStartElement(elementName);
		
		if (dataObject != null) {
			Type dataObjectType = dataObject.GetType();
			// IXmlSerializable is checked first, so such a type is written as child XML even when
			// it is also marked serializable. Other serializable types become Base64 text. A null
			// or unserializable object leaves an empty element, which ReadElementOrDefault maps to
			// objectIfNotFound.
			if (dataObject is IXmlSerializable) {
				// serialize with the standard XmlSerializer
				var serializer = new XmlSerializer(dataObjectType);
				serializer.Serialize(writer, dataObject);
			} else if (dataObjectType.IsSerializable) {
				// serialize with the binary formatter
				using (MemoryStream stream = new System.IO.MemoryStream() ) {
					var binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter() ;
					binaryFormatter.Serialize(stream, dataObject);
					buffer = stream.ToArray();
					stream.Close();
					stream.Dispose();

					writer.WriteString(Convert.ToBase64String(buffer));
				}
			}
		}

		writer.WriteEndElement();
	}

	#endregion
}
