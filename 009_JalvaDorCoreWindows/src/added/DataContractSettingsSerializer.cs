// Added: the value serializer behind SettingsService: a setting value is stored as the data contract XML of its type.
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

internal static class DataContractSettingsSerializer
{
    public static bool CanSerialize(Type type) =>
        type.IsPrimitive || type == typeof(string) || type.IsEnum || type.IsSerializable ||
        Attribute.IsDefined(type, typeof(DataContractAttribute)) || Attribute.IsDefined(type, typeof(CollectionDataContractAttribute));

    public static string Serialize(object value)
    {
        var writer = new StringWriter();
        using (var xml = XmlWriter.Create(writer))
            new DataContractSerializer(value.GetType()).WriteObject(xml, value);
        return writer.ToString();
    }

    public static object Deserialize(string data, Type type)
    {
        using (var xml = XmlReader.Create(new StringReader(data)))
            return new DataContractSerializer(type).ReadObject(xml);
    }
}
