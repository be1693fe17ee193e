/*
 * Holds settings for a Google storage view: connection node, host window, service type, state and
 * enabled flag, each reached through a get or set method. FormatLocation builds a "name.prefix"
 * string and remembers the last non-null app name suffix across calls.
 */
using System;
using JalvaDor.Google.Contracts.UI;
using JalvaDor.Google.Properties;

internal sealed class GoogleStorageSettings
{
    private CloudExplorerNode _connection;
    private ToolWindowModel _host;
    private GoogleStorageServiceType _serviceType;
    private object _state;
    private bool _enabled;
    private string _appNameSuffix;

    public CloudExplorerNode GetConnection()
    {
        return this._connection;
    }

    public void SetConnection(CloudExplorerNode value)
    {
        this._connection = value;
    }

    public ToolWindowModel GetHost()
    {
        return this._host;
    }

    public void SetHost(ToolWindowModel value)
    {
        this._host = value;
    }

    public GoogleStorageServiceType GetServiceType()
    {
        return this._serviceType;
    }

    public void SetServiceType(GoogleStorageServiceType value)
    {
        this._serviceType = value;
    }

    public object GetState()
    {
        return this._state;
    }

    public void SetState(object value)
    {
        this._state = value;
    }

    public bool GetEnabled()
    {
        return this._enabled;
    }

    public void SetEnabled(bool value)
    {
        this._enabled = value;
    }

    public string FormatLocation(string serviceName, string appNameSuffix)
    {
        string servicePrefix = null;

        // Only the Blob service type has a prefix. Any other type throws IndexOutOfRangeException.
        if (GetServiceType() == GoogleStorageServiceType.Blob)
        {
            servicePrefix = Resources.WebSiteAppServiceName;
        }
        else
        {
            throw new IndexOutOfRangeException();
        }

        // Any non-null suffix, even an empty one, replaces the remembered suffix. A null suffix
        // keeps the one from an earlier call.
        if (appNameSuffix != null)
        {
            this._appNameSuffix = appNameSuffix;
        }

        // Example: a call with suffix "-a" appends "-a" and remembers it. A later call with null
        // appends the remembered "-a" again. A call with "" appends nothing and also clears the
        // remembered value to "".
        if (!String.IsNullOrEmpty(appNameSuffix))
        {
            servicePrefix += appNameSuffix;
        }
        else if (this._appNameSuffix != null)
        {
            servicePrefix += this._appNameSuffix;
        }

        return String.Format("{0}.{1}", serviceName, servicePrefix);
    }

}
