/*
 * Plain settable data passed to ShowFtpSslRequestHandlerUI. It carries an array of input
 * certificates alongside two flags and a single certificate. No property checks or derives
 * anything, so each getter returns what was last set.
 */
using Rebex.Security.Certificates;

namespace JalvaDor.Ftp.Contracts.UI
{
	public class FtpRequestHandlerUIArgs
	{
		Certificate[] inputCertificates;
		bool success;
		bool accepted;
		/// <summary>
		/// A single certificate, kept apart from the InputCertificates array.
		/// </summary>
		Certificate certificate;

		public Certificate[] InputCertificates
		{
			get
			{
				return inputCertificates;
			}

			set
			{
				inputCertificates = value;
			}
		}

		public bool Success
		{
			get
			{
				return success;
			}

			set
			{
				success = value;
			}
		}

		public bool Accepted
		{
			get
			{
				return accepted;
			}

			set
			{
				accepted = value;
			}
		}

		public Certificate Certificate
		{
			get
			{
				return certificate;
			}

			set
			{
				certificate = value;
			}
		}
	}
}
