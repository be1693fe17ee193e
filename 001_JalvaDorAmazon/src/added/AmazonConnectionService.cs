// Missing from the first commit: the Amazon connection service (IAmazonConnectionService has no implementation),
// written after the other storages' connection services. A connection keeps its settings in the project's
// properties: JalvaDor.ProjectType = JalvaDor.Amazon.Project and ConnectionString =
// "AccessKey=...;SecretAccessKey=...;UseSsl=true|false[;ServiceUrl=...]".
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Text;
using Amazon.S3;
using JalvaDor.Amazon.Contracts.Connection;
using JalvaDor.Contracts.Projects;

[Export(typeof(IAmazonConnectionService))]
internal sealed class AmazonConnectionService : IAmazonConnectionService
{
	internal const string ProjectTypePropertyName = "JalvaDor.ProjectType";
	internal const string ProjectTypeName = "JalvaDor.Amazon.Project";
	internal const string ConnectionStringPropertyName = "ConnectionString";

	public bool IsProjectValid(IProject project)
	{
		return ProjectTypeName.Equals(project.GetProperty(ProjectTypePropertyName), StringComparison.OrdinalIgnoreCase);
	}

	public AmazonConnectionData GetConnectionData(IProject project)
	{
		var data = new AmazonConnectionData();

		foreach (var part in (project.GetProperty(ConnectionStringPropertyName) ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
		{
			var n = part.IndexOf('=');
			if (n == -1)
				throw new FormatException(string.Format("The connection setting '{0}' has no '=' sign.", part));

			var value = part.Substring(n + 1).Trim();
			switch (part.Substring(0, n).Trim().ToLowerInvariant())
			{
				case "accesskey": data.AccessKey = value; break;
				case "secretaccesskey": data.SecretAccessKey = value; break;
				case "usessl": data.UseSsl = value.Equals("true", StringComparison.OrdinalIgnoreCase); break;
				case "serviceurl": data.ServiceUrl = value; break;
			}
		}

		return data;
	}

	public string MakeConnectionString(AmazonConnectionData data)
	{
		var sb = new StringBuilder();
		sb.AppendFormat("AccessKey={0};SecretAccessKey={1};UseSsl={2}", data.AccessKey, data.SecretAccessKey, data.UseSsl ? "true" : "false");
		if (!string.IsNullOrEmpty(data.ServiceUrl))
			sb.AppendFormat(";ServiceUrl={0}", data.ServiceUrl);
		return sb.ToString();
	}

	/// <summary>Tests the connection: lists the buckets with its keys.</summary>
	public void Test(IProject project)
	{
		IAmazonS3 client = new RegionAwareS3Client(project, GetConnectionData(project));
		client.ListBuckets();
	}
}
