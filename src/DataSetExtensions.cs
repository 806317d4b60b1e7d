using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace RadialMenu_C
{
    public static class DataSetExtensions
    {
        /// <summary>
        /// The data set in the XmlSerializer form that clsData.ReadMenu and ReadParents read back.
        /// The declaration says utf-8, the encoding that File.WriteAllText writes.
        /// </summary>
        public static string ToXml(this DataSet ds)
        {
            using (StringWriter writer = new Utf8StringWriter())
            {
                new XmlSerializer(typeof(DataSet)).Serialize(writer, ds);
                return writer.ToString();
            }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
