/*
 * Builds an XML string in memory by wrapping an XmlWriter around a StringBuilder. Calls must keep
 * the writer's order: Initialize opens the root, StartElement, WriteAttribute, WriteValue and
 * EndElement or WriteElement add content, and Generate closes the root, flushes and returns the
 * text.
 */
using System.Text;
using System.Xml;

namespace Core.Utility
{
    /// <summary>
    /// XMLを簡易生成クラス [XmlWriterを簡単に利用できるようにラップした物]
    /// </summary>
    public class XMLGenerator
    {
        public struct Attribute
        {
            public string name;
            public string value;
        }

        StringBuilder stringBuilder; //string型にxmlを書き出す
        XmlWriter xmlWriter; //Xlmをstringに吐く

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public XMLGenerator()
        {
            stringBuilder = new StringBuilder();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8; //xmlのエンコード

            xmlWriter = XmlWriter.Create(stringBuilder, settings); //xmlWriterの初期化
        }

        public void Initialize(string rootTag)
        {
            this.xmlWriter.WriteStartElement(rootTag);
        }

        public void StartElement(string tag)
        {
            this.xmlWriter.WriteStartElement(tag);
        }

        public void WriteAttribute(string name, string value)
        {
            // Only valid straight after a start element, before any content has been written into
            // it.
            this.xmlWriter.WriteAttributeString(name, value);
        }

        public void WriteValue<T>(T value)
        {
            this.xmlWriter.WriteValue(value);
        }

        public void EndElement()
        {
            this.xmlWriter.WriteEndElement();
        }

        public void WriteElement(string tag, string value)
        {
            this.xmlWriter.WriteStartElement(tag);
            this.xmlWriter.WriteString(value);
            this.xmlWriter.WriteEndElement();
        }

        public string Generate()
        {
            // Closes exactly one element, so every element opened after the root must already be
            // ended.
            this.xmlWriter.WriteEndElement();
            // Without Flush, buffered output may not yet be in the StringBuilder.
            this.xmlWriter.Flush();

            return this.stringBuilder.ToString();
        }
    }

}
