/*
 * Imports an FTP connection from an XML file with a ".FileZilla" extension (any letter case).
 * ImportFromFile first checks the extension through IsFileSupported. It then reads the first
 * Server element on port 21 or 22, creates a project through the project service, marks it as FTP,
 * and copies name, host, mode flags and credentials onto it. Failures while opening or parsing the
 * file return false, and a null parameters argument throws. The new project and cloud type go back
 * to the caller through the parameters object.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using JalvaDor.Contracts.Cloud.Provider;
using JalvaDor.Contracts.Projects;
using JalvaDor.Ftp.Contracts;
using JalvaDor.Ftp.Contracts.Support;

[Export(typeof(ICloudConnectionImportFromFileProvider))]
internal sealed class CloudConnectionFileImporter : ICloudConnectionImportFromFileProvider
{
    #region Fields

    [Import]
    private Lazy<IProjectService> _projectService;

    [Import]
    private Lazy<IFtpCloudSupportService> _cloudSupportService;

    #endregion

    #region ctor

    public CloudConnectionFileImporter()
    {
    }

    #endregion

    #region ICloudConnectionImportFromFileProvider members

    public bool IsFileSupported(string filePath, out string cloudTypeID)
    {
        cloudTypeID = null;

        // A path with no extension yields an empty string, which never matches, so the result is
        // false.
        if (string.Compare(Path.GetExtension(filePath), ".FileZilla", true) == 0)
        {
            cloudTypeID = _cloudSupportService.Value.CloudTypeID;
            return true;
        }

        return false;
    }

    public bool ImportFromFile(CloudConnectionImportFromFileParameters parameters)
    {
        if (parameters == null)
            throw new ArgumentNullException("parameters");

        string cloudTypeID;
        if (!IsFileSupported(parameters.FilePath, out cloudTypeID))
            return false;

        string host, name, userName, password, mode;
        try
        {
            using (var stream = File.OpenRead(parameters.FilePath))
            {
                var root = XElement.Load(stream);
                if (root == null)
                    return false;

                // Only a Port attribute whose text is exactly "21" or "22" matches. A server with
                // no Port attribute gives null and is skipped.
                var connection = root.Elements("Server").Where(e =>
                    string.Equals(e.Attribute("Port")?.Value, "21", StringComparison.InvariantCultureIgnoreCase)
                    || string.Equals(e.Attribute("Port")?.Value, "22", StringComparison.InvariantCultureIgnoreCase)
                ).FirstOrDefault();

                if (connection == null)
                    return false;

                // Casting a missing attribute to string gives null rather than throwing, so absent
                // values are passed on as null.
                name = (string)connection.Attribute("Name");
                host = (string)connection.Attribute("Host");
                mode = (string)connection.Attribute("Protocol");
                userName = (string)connection.Attribute("User");
                password = (string)connection.Attribute("Pass");
            }
        }
        catch (Exception)
        {
            return false;
        }

        var item = _projectService.Value.CreateProject(parameters.Parent);
        item.SetFtpProjectType();
        item.Name = name;

        // Only "NORMAL" clears the SFTP flag; any other protocol value leaves it untouched.
        if ("NORMAL".Equals(mode, StringComparison.InvariantCultureIgnoreCase))
        {
            item.SetIsSftp(false);
        }

        try
        {
            // Cut off possible paths after server name
            if (!string.IsNullOrEmpty(host))
            {
                // A host without a scheme gets one added by UriBuilder, so "srv/dir" yields the
                // host "srv". If UriBuilder throws, or the host is empty, SetHost is skipped.
                var uri = new UriBuilder(host);
                uri.Path = null;
                var result = uri.Host;
                result = result.TrimEnd(new[] { '\\', '/' });
                item.SetHost(result);
            }
        }
        catch { /* When Uri can't handle host address, just leave it as is */ }

        if ("PASV".Equals(mode, StringComparison.InvariantCultureIgnoreCase))
        {
            item.SetIsPassive(true);
        }

        item.SetLogin(userName);
        item.SetPassword(password);

        // The caller reads the outcome from these two properties, and they are set only when the
        // method returns true.
        parameters.CloudTypeID = cloudTypeID;
        parameters.Item = item;
        return true;
    }

    #endregion
}
