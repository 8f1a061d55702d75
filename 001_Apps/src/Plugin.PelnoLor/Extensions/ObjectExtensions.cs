using System.IO;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Метод, конвертирующий объект в строку формата JSON
        /// </summary>
        /// <param name="source"> Исходный объект </param>
        /// <param name="formatting"> Формат сериализации </param>
        /// <returns> Возвращает исходный объект в строковом формате - JSON </returns>
        public static string ToJson(this object source, Formatting formatting = Formatting.Indented)
        {
            // Reference loops are skipped instead of throwing, nulls are written explicitly, and
            // no $id/$ref metadata is emitted.
            var settings = new JsonSerializerSettings
            {
                Formatting                = formatting,
                NullValueHandling         = NullValueHandling.Include,
                ReferenceLoopHandling     = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling= PreserveReferencesHandling.None,
                ObjectCreationHandling    = ObjectCreationHandling.Replace
            };

            // A null source returns an empty string, not the text "null".
            return source != null ? JsonConvert.SerializeObject(source, settings) : string.Empty;
        }
        
        /// <summary>
        /// Метод, конвертирующий объект в строку формата XML.
        /// </summary>
        /// <typeparam name="T"> Тип dto объекта. </typeparam>
        /// <param name="source"> Исходный объект. </param>
        /// <returns> Возвращает исходный объект в строковом формате - XML. </returns>
        public static string ToXml<T>(this T source) where T: class
        {
            // The serializer is built for the static type T, not the runtime type, so a derived
            // instance that T does not declare makes Serialize throw.
            var serializer = new XmlSerializer(typeof(T));

            // StringWriter reports UTF-16, so the XML declaration says utf-16.
            using var streamWriter = new StringWriter();
            serializer.Serialize(streamWriter, source);
            return streamWriter.ToString();
        }
    }
}
