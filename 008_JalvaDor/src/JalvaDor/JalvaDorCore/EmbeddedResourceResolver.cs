/*
 * An XmlResolver that serves certain absolute URIs from resources embedded in its own assembly.
 * Every other URI is refused with NotSupportedException.
 */
using System;
using System.IO;
using System.Xml;

internal sealed class EmbeddedResourceResolver : XmlResolver
{
    public EmbeddedResourceResolver()
    {
    }

    /// <summary>
    /// When there is no base URI, the relative string becomes a Uri as it stands, either relative
    /// or absolute, and is not resolved against anything.
    /// </summary>
    public override Uri ResolveUri(Uri baseUri, string relativeUri)
    {
        if (baseUri == null)
        {
            return new Uri(relativeUri, UriKind.RelativeOrAbsolute);
        }
        return base.ResolveUri(baseUri, relativeUri);
    }

    public override object GetEntity(Uri absoluteUri, string role, Type ofObjectToReturn)
    {
        if (absoluteUri.IsAbsoluteUri)
        {
            string uri = absoluteUri.AbsoluteUri;
            // The URI must start with one resource-text prefix, compared case-insensitively, and
            // must not contain another.
            if (!uri.Contains(ResourceStrings.GetResourceText(461350962))
                && uri.StartsWith(ResourceStrings.GetResourceText(461350969), StringComparison.OrdinalIgnoreCase))
            {
                // The first 13 characters are dropped, and the rest is looked up under this type's
                // namespace with a further resource-text prefix.
                string resourceName = uri.Substring(13);
                Type type = typeof(EmbeddedResourceResolver);
                Stream stream = type.Assembly.GetManifestResourceStream(type, ResourceStrings.GetResourceText(461350957) + resourceName);
                if (stream == null)
                {
                    // A missing resource raises a general Exception that includes the name.
                    throw new Exception(string.Format(ResourceStrings.GetResourceText(461351129), resourceName));
                }
                return stream;
            }
        }
        throw new NotSupportedException();
    }
}
