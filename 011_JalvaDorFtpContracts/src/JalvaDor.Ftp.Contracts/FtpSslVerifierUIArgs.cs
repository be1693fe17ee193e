/*
 * Plain settable data passed to ShowFtpSslVerifierUI. It holds certificate details as display
 * strings (hostname, subject, issuer, validity range, problem) plus three flags. No property
 * validates, parses or derives anything, so each getter returns whatever was last set.
 */
namespace JalvaDor.Ftp.Contracts.UI
{
	public class FtpSslVerifierUIArgs
	{
		string hostname;
		string subject;
		string issuer;
		/// <summary>
		/// Validity dates are kept as strings, so no date parsing or comparison happens here.
		/// </summary>
		string validFrom;
		string validTo;
		string problem;
		bool accepted;
		/// <summary>
		/// The spelling of this name is repeated by its public property, so renaming it changes the
		/// public API.
		/// </summary>
		bool addIssuerCertificateAuthothorityToTrustedCaStore;
		/// <summary>
		/// Separate from the add-to-store flag above: this one says whether the button appears, and
		/// the other holds the add-to-store value itself.
		/// </summary>
		bool showAddIssuerToTrustedCaStoreButton;

		public string Hostname
		{
			get
			{
				return hostname;
			}

			set
			{
				hostname = value;
			}
		}

		public string Subject
		{
			get
			{
				return subject;
			}

			set
			{
				subject = value;
			}
		}

		public string Issuer
		{
			get
			{
				return issuer;
			}

			set
			{
				issuer = value;
			}
		}

		public string ValidFrom
		{
			get
			{
				return validFrom;
			}

			set
			{
				validFrom = value;
			}
		}

		public string ValidTo
		{
			get
			{
				return validTo;
			}

			set
			{
				validTo = value;
			}
		}

		public string Problem
		{
			get
			{
				return problem;
			}

			set
			{
				problem = value;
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

		public bool AddIssuerCertificateAuthothorityToTrustedCaStore
		{
			get
			{
				return addIssuerCertificateAuthothorityToTrustedCaStore;
			}

			set
			{
				addIssuerCertificateAuthothorityToTrustedCaStore = value;
			}
		}

		public bool ShowAddIssuerToTrustedCaStoreButton
		{
			get
			{
				return showAddIssuerToTrustedCaStoreButton;
			}

			set
			{
				showAddIssuerToTrustedCaStoreButton = value;
			}
		}
	}
}
