/*
 * Finds IMAP and SMTP settings for an e-mail domain on a background thread and reports them
 * through the Completed event. Start creates one worker thread that looks up the domain's MX hosts
 * and expands each host name into itself and all its parent names. It then asks the Thunderbird
 * autoconfig service about each name in turn until one answers. The returned XML is wrapped in one
 * root element, and clientConfig blocks are ranked 1.1 first, then 1.0 or unversioned. Servers are
 * ranked so SSL IMAP on port 993 and STARTTLS SMTP on port 587 win, with looser queries as a
 * fallback. On success DetectedProvider is filled, and on every exit Finished is set and Completed
 * is raised on the worker thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Xml.Linq;
using System.Xml.XPath;
using LumiSoft.Net.DNS.Client;
using System.Threading;

namespace RalviDor
{
	/// <summary>
	/// The Mozilla Thunderbird AutoConfig API now allows the generation of an autoconfiguration file based on a GET request.
	/// https://blog.thunderbird.net/2014/09/autoconfiguration-with-thunderbird-48/
	/// </summary>
	public class MailProviderQuery_TB
	{
		/// <summary>
		/// Only MainDomain and Name get lower-cased; this value is queried and substituted into
		/// host names as it stands.
		/// </summary>
		public string EMailDomain { get; protected set; }
		/// <summary>
		/// Set true only in the worker's finally block, just before Completed is raised, whether or
		/// not a provider was found.
		/// </summary>
		public bool Finished { get; private set; }
		/// <summary>
		/// Stays null when the domain is empty, no MX hosts or config are found, either server type
		/// is missing, or an error occurs.
		/// </summary>
		public EMailProvider DetectedProvider { get; private set; }
		/// <summary>
		/// Raised on the worker thread, not on the thread that called Start.
		/// </summary>
		public event Action<MailProviderQuery_TB> Completed;
		/// <summary>
		/// Guards the creation and clearing of queryThread so Start and Cancel don't race on it.
		/// </summary>
		private object threadLock = new object();
		private Thread queryThread;
		/// <summary>
		/// Holds any exception other than a thread abort thrown during the query; read it after
		/// Completed to tell a failure from an empty result.
		/// </summary>
		public Exception Error { get; private set; }

		public MailProviderQuery_TB(string eMailAddressOrDomain)
		{
			// A null domain becomes an empty string, which makes the worker return at once while
			// still raising Completed.
			EMailDomain = Helper.GetEMailDomain(eMailAddressOrDomain) ?? "";
		}

		public void Start()
		{
			lock (threadLock)
			{
				// Only the first call creates a thread; repeated calls are ignored until Cancel
				// clears the field.
				if (queryThread != null)
					return;
				queryThread = new Thread(QueryThunderbirdMailConfig);
			}
			// Started after leaving the lock; the field is already set, so a concurrent Start sees
			// it and returns.
			queryThread.Start();
		}

		public void Cancel()
		{
			Thread threadToCancel = this.queryThread;
			lock (threadLock)
			{
				if (queryThread == null)
					return;
				// Clearing the field lets a later Start launch a fresh query.
				this.queryThread = null;
			}
			// Abort raises ThreadAbortException inside the worker, which is caught there, so its
			// finally block still sets Finished and raises Completed.
			threadToCancel.Abort();
		}

		protected void OnCompleted()
		{
			// Copying the delegate first means a handler removed on another thread between the
			// check and the call cannot cause a null invocation.
			Action<MailProviderQuery_TB> op = this.Completed;
			if (op != null)
				op(this);
		}

		private void QueryThunderbirdMailConfig()
		{
			try
			{
				// Early returns still pass through finally, so Completed fires with
				// DetectedProvider null.
				if (string.IsNullOrEmpty(EMailDomain))
					return;
			
				//Query domain MX records
				IEnumerable<string> emailHosts = null;
				// Only the host names of the MX records are kept.
				using (Dns_Client dnsClient = new Dns_Client())
					emailHosts = dnsClient.GetEmailHosts(EMailDomain).Select(host => host.HostName);
				// An empty list returns here, and no autoconfig request is made.
				if (emailHosts==null || !emailHosts.Any())
					return;

				//Generate sub domain queries
				//test all sub domains to find out which one is defined
				IEnumerable<string> mailDomains =
					emailHosts.Select(host => host.Split('.')).SelectMany(hostParts =>
						Enumerable.Range(0, hostParts.Length), (hostParts, index) =>
						string.Join(".", hostParts, index, hostParts.Length - index)).Distinct();

				//Query thunderbird config
				string resultingConfig = null;
				// Each MX host yields itself and every parent name, so mx1.mail.example.com gives
				// mx1.mail.example.com, mail.example.com, example.com and com, longest first;
				// Distinct drops names shared by several hosts.
				using (WebClient http = new WebClient() { Encoding = Encoding.UTF8 })
					foreach (string mailDomain in mailDomains)
						try
						{
							// DownloadString throws on a failed request. That exception is
							// swallowed, so the next, shorter name is tried, and the first success
							// ends the loop.
							resultingConfig = http.DownloadString("https://autoconfig.thunderbird.net/v1.1/" + mailDomain);
							break;
						}
						catch
						{
							//No domain detected so try next level of subdomains until no dots are left
						}

				//No configuration found
				if (resultingConfig == null)
					return;

				//Identify best email server settings according to thunderbird

				#region query_thunderbird

				//https://wiki.mozilla.org/Thunderbird:Autoconfiguration:ConfigFileFormat
				XElement xmlConfig = XElement.Parse("<Root>" + Environment.NewLine + resultingConfig + Environment.NewLine + "</Root>");

				//Prefer config version 1.1, then empty/1.0, then any other version
				//<clientConfig version="1.1">
				IEnumerable<XElement> configXml =
					from config in xmlConfig.Elements("clientConfig")
					let version = config.Attribute("version")
					let isVersion1_1 = version != null && version.Value == "1.1"
					let isVersion1_0 = version == null || version.Value == "1.0"
					orderby !isVersion1_1, !isVersion1_0
					select config;

				//Retrieve all email providers, we will need to extract the IMAP and SMTP server
				IEnumerable<XElement> mailProviders = configXml.Elements("emailProvider");

				//<incomingServer type="imap">
				IEnumerable<XElement> incomingServer = mailProviders.Elements("incomingServer").Select(server =>
					new { server, type = server.Attribute("type") }).Where(a =>
						a.type != null && a.type.Value == "imap").Select(a => a.server);

				//Try to find server with SSL enabled which is the most secure
				MailServer imapServer = (
					from server in incomingServer
					let socketType = server.Element("socketType")
					where socketType != null && socketType.Value == "SSL"
					let host = server.Element("hostname")
					where host != null
					let port = server.Element("port")
					where port != null && ushort.TryParse(port.Value, out ushort _)
					let portValue = ushort.Parse(port.Value)
					orderby portValue != 993, portValue descending
					select new MailServer(host.Value, portValue)).FirstOrDefault();
				
				//This wasn't successfull and we have to try the less secure connection
				if (imapServer == null)
					imapServer = (
						from server in incomingServer
						let socketType = server.Element("socketType")
						let host = server.Element("hostname")
						where host != null
						let port = server.Element("port")
						let isSocketSSL = socketType != null && socketType.Value == "SSL"
						let isPort993 = port != null && port.Value == "993"
						let isSocketPlain = socketType != null && socketType.Value == "plain"
						let isSocketTLS = socketType != null && socketType.Value == "STARTTLS"
						let portValue = port == null || !ushort.TryParse(port.Value, out ushort parsedPort) ? 0 : parsedPort
						orderby !isSocketSSL, !isPort993, !isSocketTLS, isSocketPlain, portValue descending
						select new MailServer(host.Value, 0)).FirstOrDefault();

				//<outgoingServer type="smtp">
				IEnumerable<XElement> outgoingServer = mailProviders.Elements("outgoingServer").Select(server =>
					new { server, type = server.Attribute("type") }).Where(a =>
						a.type != null && a.type.Value == "smtp").Select(a => a.server);

				//Try to find server with starttls option enabled which is the most secure
				MailServer smtpServer = (
					from server in outgoingServer
					let socketType = server.Element("socketType")
					where socketType != null
					let isTLS = socketType.Value == "STARTTLS"
					let isSSL = socketType.Value == "SSL"
					where isTLS || isSSL
					let host = server.Element("hostname")
					where host != null
					let port = server.Element("port")
					where port != null && ushort.TryParse(port.Value, out ushort _)
					let portValue = ushort.Parse(port.Value)
					let isTLS587 = isTLS && portValue == 587
					let isTLS25 = isTLS && portValue == 25
					let isSSL465 = isSSL && portValue == 465
					orderby !isTLS, !isSSL, !isTLS587, !isTLS25, !isSSL465, portValue descending
					select new MailServer(host.Value, portValue)).FirstOrDefault();
				
				//This wasn't successfull and we have to try the less secure connection
				if (smtpServer == null)
					smtpServer = (
						from server in outgoingServer
						let socketType = server.Element("socketType")
						let host = server.Element("hostname")
						where host != null
						let port = server.Element("port")
						let isSocketTLS = socketType != null && socketType.Value == "STARTTLS"
						let isSocketSSL = socketType != null && socketType.Value == "SSL"
						let isPort587 = port != null && port.Value == "587"
						let isPort25 = port != null && port.Value == "25"
						let isPort465 = port != null && port.Value == "465"
						let isSocketPlain = socketType != null && socketType.Value == "plain"
						let portValue = port == null || !ushort.TryParse(port.Value, out ushort parsedPort) ? 0 : parsedPort
						orderby !isSocketTLS, !isSocketSSL, !isPort587, !isPort25, !isPort465, isSocketPlain, portValue descending
						select new MailServer(host.Value, 0)).FirstOrDefault();

				#endregion
				//Build result
				if (imapServer == null || smtpServer == null)
					return;
				// Returned host names may hold the %EMAILDOMAIN% placeholder, which is replaced
				// here by the queried domain. A server picked by a fallback query carries port 0,
				// since it is built without a port.
				DetectedProvider = new EMailProvider(){
					IMAPServer = imapServer.Host.Replace("%EMAILDOMAIN%",EMailDomain),
					IMAPPort = imapServer.Port,
					SMTPServer = smtpServer.Host.Replace("%EMAILDOMAIN%", EMailDomain),
					SMTPPort = smtpServer.Port,
					MainDomain = EMailDomain.ToLowerInvariant(),
					Name = "@" + EMailDomain.ToLowerInvariant() };
			}
			catch (ThreadAbortException)
			{
				// Cancels the pending abort so the thread leaves normally after the finally block
				// instead of the exception being raised again.
				Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				// Errors from DNS, XML parsing or elsewhere are stored rather than rethrown, since
				// nothing above this thread would catch them.
				this.Error = ex;
			}
			finally
			{
				this.Finished = true;
				this.OnCompleted();
			}
		}

		/// <summary>
		/// Carries a chosen host and port from server selection to building the result.
		/// </summary>
		private class MailServer
		{
			public string Host;
			public ushort Port;
			/// <summary>
			/// Port defaults to 0, the value the fallback queries pass.
			/// </summary>
			public MailServer(string host, ushort port = 0)
			{
				this.Host = host; this.Port = port;
			}
		}
	}
}
