/*
 * Converts a save-state object of any XML-serializable type to XML text and back with
 * XmlSerializer.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace HexagonGameProject.Data.Code.Helper
{
    public static class SavegameHelper
    {
        public static T LoadTypeFromSaveState<T>(string inSavestateString)
        {
            XmlSerializer savestateSerializer = new XmlSerializer(typeof(T));
            StringReader stringReader = new StringReader(inSavestateString);
            // DTD processing is prohibited and no resolver is set, so loading never fetches
            // external definitions.
            XmlReader xmlReader = XmlReader.Create(stringReader,
                new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null });
            // Malformed XML or a root that does not match T makes Deserialize throw an
            // InvalidOperationException.
            return (T) savestateSerializer.Deserialize(xmlReader);
        }

        public static String SaveStateToString<T>(T inSaveState)
        {
            XmlSerializer savestateSerializer = new XmlSerializer(typeof(T));
            StringWriter stringWriter = new StringWriter();
            savestateSerializer.Serialize(stringWriter, inSaveState);
            // A StringWriter reports UTF-16 encoding, so the XML declaration in the text names
            // utf-16.
            return stringWriter.ToString();
        }
    }
}
