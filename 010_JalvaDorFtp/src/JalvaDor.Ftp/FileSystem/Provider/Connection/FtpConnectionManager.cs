/*
 * Pools FTP and SFTP client connections for each set of connection parameters, with at most three
 * per set. Each pool entry counts the connections created for its key, both lent and idle, and
 * keeps the idle ones on a stack; owners maps each lent connection back to its key.
 * AcquireConnection takes or creates a connection under syncRoot and waits while the limit is
 * reached, then connects and logs in outside the lock. ReleaseConnection keeps a connection for
 * reuse, and DisconnectConnection drops it and frees its slot; both wake waiting acquirers.
 */
using System;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Rebex.Net;
using JalvaDor.Ftp.Contracts.Connection;
using JalvaDor.Ftp.Contracts.UI;

namespace FtpConnections
{
	[Export]
	sealed partial class FtpConnectionPool : IDisposable
	{
		bool disposed;

		[Import]
		Lazy<FtpCertificateValidator> certificateValidator;

		[Import]
		Lazy<SslCertificateRequestHandler> certificateHandler;

		[Import]
		IFtpSecurityUIService securityUIService;

		private Dictionary<FtpConnectionData, PoolEntry> entries = new Dictionary<FtpConnectionData, PoolEntry> ();
		private Dictionary<IFtp, FtpConnectionData> owners = new Dictionary<IFtp, FtpConnectionData> ();
		private object syncRoot = new object ();

		public IFtp AcquireConnection (FtpConnectionData parameters)
		{
			IFtp ftp = null;
			try {
				for (;;) {
					lock (syncRoot) {
						for (;;) {
							// Running TakeConnection inside a finally block keeps a thread abort
							// from interrupting it while it updates the dictionaries.
							try {
							} finally {
								ftp = TakeConnection (parameters);
							}

							if (ftp != null)
								break;

							// Wait releases syncRoot until a release or disconnect pulses it or
							// 1000 ms pass, and then the take is tried again.
							Monitor.Wait (syncRoot, 1000);
						}
					}

					bool connected;
					// Reading state from a broken connection can throw; that counts as not
					// connected, so Configure connects it again.
					try {
						connected = ftp.IsConnected && ftp.IsAuthenticated;
					} catch {
						connected = false;
					}

					if (connected)
						break;

					try {
						Configure (ftp, parameters);
						break;
					} catch (ArgumentException ex) {
						// Two argument errors from the client become readable messages; any other
						// argument error is rethrown unchanged.
						if (ex.ParamName == "Settings")
							throw new Exception ("Incompatible HTTP proxy type.");

						if (ex.ParamName == "Login")
							throw new Exception ("Cannot log in. Perhaps Single Sign-On is disabled by server policy. Log in manually.");

						throw;
					} catch (Exception ex) {
						// When the failure is reported as handled, the key's limit is capped at
						// its current count and the whole acquire starts over.
						if (HandleConnectionFailure (ex)) {
							lock (syncRoot) {
								PoolEntry entry;
								if (entries.TryGetValue (parameters, out entry)) {
									entry.SetMaxCount (entry.GetCount ());
									continue;
								}
							}
						}

						throw;
					}
				}

				return ftp;
			} catch {
				if (ftp != null)
					DisconnectConnection (ftp);

				throw;
			}
		}

		void ThrowIfDisposed ()
		{
			if (disposed)
				throw new ObjectDisposedException (typeof (FtpConnectionPool).Name);
		}

		IFtp TakeConnection (FtpConnectionData parameters)
		{
			IFtp ftp = null;

			lock (syncRoot) {
				ThrowIfDisposed ();

				PoolEntry entry;
				// The first request for a key creates its entry with count 1 and limit 3. Example:
				// with three connections lent and none idle, a fourth request gets null and waits.
				if (!entries.TryGetValue (parameters, out entry)) {
					// Creation only builds and configures the client object; the network connect
					// and login happen later in Configure, outside the lock.
					ftp = CreateConnection (parameters);

					entry = new PoolEntry ();
					entry.SetCount (1);
					entry.SetMaxCount (3);
					entry.SetConnections (new Stack<IFtp> ());
					entries.Add (parameters, entry);
				} else if (entry.GetConnections ().Count == 0) {
					if (entry.GetCount () < entry.GetMaxCount ()) {
						ftp = CreateConnection (parameters);
						entry.SetCount (entry.GetCount () + 1);
					} else
						return null;
				} else {
					ftp = entry.GetConnections ().Pop ();
				}

				// Add throws if this connection is already recorded as lent.
				owners.Add (ftp, parameters);
			}

			return ftp;
		}

		bool HandleConnectionFailure (Exception exception)
		{
			return false;
		}

		public void DisconnectConnection (IFtp ftp)
		{
			lock (syncRoot) {
				FtpConnectionData parameters;
				if (owners.TryGetValue (ftp, out parameters)) {
					owners.Remove (ftp);

					var entry = entries [parameters];
					int usageCounter = entry.GetCount () - 1;
					entry.SetCount (usageCounter);
					// Example: a count of 1 drops to 0 and the entry is removed, so the next
					// acquire for that key starts a fresh entry with limit 3.
					if (entry.GetCount () == 0)
						entries.Remove (parameters);

					Monitor.PulseAll (syncRoot);
				}
			}

			try {
				// The disconnect runs asynchronously and is not waited for. The continuation
				// delegate is created once and cached in a static field, and errors raised while
				// starting the disconnect are ignored.
				ftp.DisconnectAsync (null).ContinueWith (ContinuationCache.disconnectCallback ?? (ContinuationCache.disconnectCallback = ContinuationCache.Instance.OnDisconnected)).ConfigureAwait (false);
			} catch {}
		}

		public void ReleaseConnection (IFtp ftp)
		{
			lock (syncRoot) {
				ThrowIfDisposed ();

				FtpConnectionData parameters;
				if (owners.TryGetValue (ftp, out parameters)) {
					owners.Remove (ftp);

					// The count stays the same because the connection still belongs to the pool,
					// now as an idle one.
					entries [parameters].GetConnections ().Push (ftp);

					Monitor.PulseAll (syncRoot);
				}
			}
		}

		static void Configure (IFtp ftp, FtpConnectionData parameters)
		{
			// The casts rely on the connection having been created by CreateConnection with the
			// same IsSftp setting.
			if (!parameters.IsSftp) {
				var rftp = (Ftp)ftp;
				if (!rftp.IsConnected)
					rftp.Connect (parameters.Host, parameters.Port, parameters.SslMode);

				if (!rftp.IsAuthenticated)
					rftp.Login (parameters.Login, parameters.Password);
			} else {
				if (parameters.Port == 21)
					throw new Exception ("Wrong port - 21 - is specified for SFTP.");

				var sftp = (Sftp)ftp;
				if (!sftp.IsConnected)
					sftp.Connect (parameters.Host, parameters.Port);

				if (!sftp.IsAuthenticated) {
					// Without single sign-on, a non-empty PrivateKey means key login, with the
					// password passed as null when it is empty; otherwise password login is used.
					// With single sign-on, GSSAPI credentials are used.
					if (!parameters.IsSingleSingOn) {
						if (parameters.PrivateKey.Length != 0) {
							var key = new SshPrivateKey (parameters.PrivateKey, parameters.Passphrase);
							sftp.Login (parameters.Login, parameters.Password.Length == 0 ? null : parameters.Password, key);
						} else
							sftp.Login (parameters.Login, parameters.Password);
					} else {
						sftp.Login (new SshGssApiCredentials ());
					}
				}
			}
		}

		IFtp CreateConnection (FtpConnectionData parameters)
		{
			IFtp ftp = null;

			try {
				if (!parameters.IsSftp) {
					var ftp1 = new Ftp ();
					ftp = ftp1;

					ftp1.Passive = parameters.IsPassive;
					ftp1.Timeout = parameters.Timeout;

					var proxyType = parameters.ProxyType;
					if (proxyType != FtpProxyType.None) {
						ftp1.Proxy = parameters.ProxyLogin.Length == 0 ?
							new FtpProxy (proxyType, parameters.ProxyHost, parameters.ProxyPort) :
							new FtpProxy (proxyType, parameters.ProxyHost, parameters.ProxyPort,
								new System.Net.NetworkCredential (parameters.ProxyLogin, parameters.ProxyPassword.Length == 0 ? null : parameters.ProxyPassword));
					}

					ftp1.TransferType = parameters.IsBinary ? FtpTransferType.Binary : FtpTransferType.Ascii;

					if (parameters.SslMode != SslMode.None) {
						ftp1.ValidatingCertificate += certificateValidator.Value.ValidateCertificate;

						ftp1.Settings.SslAllowedSuites = TlsCipherSuite.All;
						ftp1.Settings.SslAllowedVersions = TlsVersion.All;

						// A non-blank PrivateKey is loaded as a PFX client certificate; otherwise
						// the interactive request handler chooses one.
						if (parameters.PrivateKey.Trim () != string.Empty) {
							var cert = Rebex.Security.Certificates.CertificateChain.LoadPfx (parameters.PrivateKey, parameters.Passphrase);
							ftp1.Settings.SslClientCertificateRequestHandler = Rebex.Net.CertificateRequestHandler.CreateRequestHandler (cert);
						} else {
							ftp1.Settings.SslClientCertificateRequestHandler = certificateHandler.Value;
						}
					}
				} else {
					var ftp1 = new Sftp ();
					ftp = ftp1;

					ftp1.AuthenticationRequest += OnAuthenticationRequest;
					ftp1.Timeout = parameters.Timeout;

					var proxyType1 = parameters.SftpProxyType;
					if (proxyType1 != ProxyType.None) {
						ftp1.Proxy = parameters.ProxyLogin.Length == 0 ?
							new Proxy (proxyType1, parameters.ProxyHost, parameters.ProxyPort) :
							new Proxy (proxyType1, ProxyAuthentication.Basic, parameters.ProxyHost, parameters.ProxyPort,
								new System.Net.NetworkCredential (parameters.ProxyLogin, parameters.ProxyPassword.Length == 0 ? null : parameters.ProxyPassword));
					}

					ftp1.Options |= SftpOptions.DisableSpaceAvailable;
				}

				ftp.Settings.UseLargeBuffers = true;
			} catch {
				if (ftp != null)
					((IDisposable)ftp).Dispose ();
				throw;
			}

			return ftp;
		}

		#region IDisposable Members

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		void Dispose (bool disposing)
		{
			if (disposing) {
				List<IDisposable> list = null;

				lock (syncRoot) {
					// The flag is set only once, under the lock. The lent and idle connections are
					// gathered there and disposed after the lock is released.
					if (!disposed) {
						disposed = true;

						list = new List<IDisposable> ();

						foreach (var kvp in owners)
							list.Add ((IDisposable)kvp.Key);

						foreach (var i in entries)
							foreach (var j in i.Value.GetConnections ())
								list.Add ((IDisposable)j);
					}
				}

				if (list != null)
					foreach (var item in list)
						item.Dispose ();
			}
		}

		void OnAuthenticationRequest (object sender, SshAuthenticationRequestEventArgs e)
		{
			securityUIService.ShowSftpAuthRequestUI (e);
		}
		#endregion

		[Serializable]
		private sealed partial class ContinuationCache
		{
			public static Action<Task> disconnectCallback;
			public static readonly ContinuationCache Instance = new ContinuationCache ();
		}

		private sealed partial class PoolEntry
		{
			int count;
			int maxCount;
			Stack<IFtp> connections;
		}
	}
}
