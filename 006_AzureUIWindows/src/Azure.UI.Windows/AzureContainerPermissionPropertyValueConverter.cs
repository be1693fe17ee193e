/*
 * Turns a container's public access level into display text for the property editor, in one
 * direction only. It also holds a container's access settings as plain values.
 */
using System;
using JalvaDor.Contracts.PropertyEditor;
using Microsoft.WindowsAzure.Storage.Blob;

internal sealed class BlobAccessLevelConverter : IPropertyValueConverter
{
    public BlobAccessLevelConverter()
    {
    }

    /// <summary>
    /// Only string targets are accepted; any other target type throws. A null value, or one that is
    /// not a BlobContainerPublicAccessType, gives an empty string. For example, a boxed Container
    /// gives the PublicAccessContainer resource text, while a value outside the three handled
    /// members reaches the final throw.
    /// </summary>
    public object ConvertTo(
        object value,
        Type type
        )
    {
        // Check parameters...
        if (type != typeof(string))
            throw new Exception();

        // Map...
        var valueAsBlobPermission = value as BlobContainerPublicAccessType?;
        if (!valueAsBlobPermission.HasValue)
            return string.Empty;
        else if (valueAsBlobPermission.HasValue)
        {
            switch (valueAsBlobPermission.Value)
            {
                case BlobContainerPublicAccessType.Off:
                    return JalvaDor.Azure.Contracts.Properties.Resources.PublicAccessOff;
                case BlobContainerPublicAccessType.Container:
                    return JalvaDor.Azure.Contracts.Properties.Resources.PublicAccessContainer;
                case BlobContainerPublicAccessType.Blob:
                    return JalvaDor.Azure.Contracts.Properties.Resources.PublicAccessBlob;
            }
        }

        // Unhandled...
        throw new Exception();
    }

    /// <summary>
    /// False here matches ConvertFrom, which always throws NotSupportedException.
    /// </summary>
    public bool CanConvertFrom => false;

    public object ConvertFrom(object value)
    {
        throw new NotSupportedException();
    }
}

/// <summary>
/// Mutable holder for a container name, its public access level and an enabled flag, with no checks
/// on any value.
/// </summary>
internal sealed class ContainerAccessSettings
{
    BlobContainerPublicAccessType m_publicAccess;
    string m_containerName;
    bool m_isEnabled;

    public BlobContainerPublicAccessType GetPublicAccess()
    {
        return m_publicAccess;
    }

    public void SetPublicAccess(BlobContainerPublicAccessType value)
    {
        m_publicAccess = value;
    }

    public string GetContainerName()
    {
        return m_containerName;
    }

    public void SetContainerName(string value)
    {
        m_containerName = value;
    }

    public bool GetIsEnabled()
    {
        return m_isEnabled;
    }

    public void SetIsEnabled(bool value)
    {
        m_isEnabled = value;
    }
}
