using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Collections;
using jallaTia.Net.Dns.Records;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns
{
	///<summary>
	///	This class acts as a dns client resolver. You can use it to get resource records such 
	///	as MX, A, TXT, .. etc for a particular host or ipaddress using through the dns protocol defined in rfc1035.
	/// </summary>
	public partial class DnsResolver
	{
		#region Instance 

		private static DnsResolver defaultResolver;

		private static string[] defaultServers = null;

		#endregion
				
		#region Fields

		private string[]				 dnsAddresses;
		private string					 dnsAddress;
		private DnsMsgHeader			 Header = new DnsMsgHeader();
		private DnsMsgHeader			 responseHeader;
		private DnsQuestion[]            Questions = new DnsQuestion[]{new DnsQuestion(string.Empty, QueryType.A, QueryClass.IN)};
		private DnsQuestion[]            responseQuestions;
		private RecordCollection	     answers;
		private RecordCollection		 authorities;
		private RecordCollection		 additionals;
		private	string                   LogFilename;
		private TextWriter               Logger;
		private ErrorEventHandler        onError;

		#endregion

		#region Constructors

		/// <summary>
		/// initializes a new instance of the DnsResolver class by using the operating system
		/// defined dnsserver
		/// </summary>
		public DnsResolver() : this(true, false){}
		
		/// <summary>
		/// initializes a new instance of the DnsResolver class by using the operating system
		/// defined dnsserver
		/// </summary>
		public DnsResolver(bool useDefaultDnsServers) : this(useDefaultDnsServers, false){}

		/// <summary>
		/// initializes a new instance of the DnsResolver class by using the operating system
		/// defined dnsserver
		/// </summary>
		/// <param name="useDefaultDnsServers">usedefaultServers</param>
		public DnsResolver(bool useDefaultDnsServers, bool refreshDefaultDnsServers)
		{
			if(useDefaultDnsServers)
			{
				this.dnsAddresses = GetDefaultServers(refreshDefaultDnsServers);
			}

			InitLists();
		}

		/// <summary>
		/// initializes a new instance of the DnsResolver class by using the given
		/// dns servers
		/// </summary>
		public DnsResolver(string[] dnsServers)
		{
			this.dnsAddresses = dnsServers;
			InitLists();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the default request object
		/// </summary>
		public static DnsResolver Default
		{
			get
			{
				if(defaultResolver != null)
				{
					return defaultResolver;
				}
				
				return defaultResolver = new DnsResolver(true);
			} 
		}

		/// <summary>
		/// Gets or sets the time in milliseconds to wait 
		/// before aborting or choosing another dns server
		/// </summary>
		public int Timeout
		{
			get{return this.timeout;} 
			set{this.timeout = value;}
		}
		
		private int timeout = 10000;

		/// <summary>
		/// Gets or sets the connectiontype either UDPOnly, TCPOnly, FirstUDPThenTCP or FirstTCPThenUDP
		/// </summary>
		public ConnectionType ConnectionType
		{
			get{return this.IPType;} 
			set{this.IPType = value;}
		}
		
		private ConnectionType IPType = ConnectionType.UDPOnly;
		
		/// <summary>
		/// Gets or sets the remote port to use for udp
		/// </summary>
		public int UDPPort 
		{
			get{return this.udpport;}
			set{this.udpport = value;}
		}	
		private int udpport = 53;

		/// <summary>
		/// Gets or sets the remote port to use for tcp
		/// </summary>
		public int TCPPort 
		{
			get{return this.tcpport;}
			set{this.tcpport = value;}
		}
		private int tcpport = 53;

		/// <summary>
		/// Gets or sets the question.
		/// </summary>
		public string Question 
		{
			get
			{
				if(Questions == null || Questions.Length == 0)
				{
					return string.Empty;
				}

				return Questions[0].Question;
			} 
			set
			{
				if(Questions == null || Questions.Length == 0)
				{
					Questions = new DnsQuestion[]{new DnsQuestion(value, QueryType.A, QueryClass.IN)};
				}
				else
				{
					Questions[0].Question = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the query type
		/// </summary>
		public QueryType QueryType 
		{
			get
			{
				if(Questions == null || Questions.Length == 0)
				{
					return QueryType.UnKnown;
				}

				return Questions[0].QueryType;
			} 
			set
			{
				if(Questions == null || Questions.Length == 0)
				{
					Questions = new DnsQuestion[]{new DnsQuestion(string.Empty, value, QueryClass.IN)};
				}
				else
				{
					Questions[0].QueryType = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the querry class
		/// </summary>
		public QueryClass QueryClass 
		{
			get
			{
				if(Questions == null || Questions.Length == 0)
				{
					return QueryClass.UnKnown;
				}

				return Questions[0].QueryClass;
			} 
			set
			{
				if(Questions == null || Questions.Length == 0)
				{
					Questions = new DnsQuestion[]{new DnsQuestion(string.Empty, QueryType.A, value)};
				}
				else
				{
					Questions[0].QueryClass = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the requested questions
		/// </summary>
		public DnsQuestion[] QueryQuestions
		{
			get{return Questions;}
			set{Questions = value;}
		}

		/// <summary>
		/// Gets the responsed questions
		/// </summary>
		public DnsQuestion[] ResponseQuestions 
		{
			get{return this.responseQuestions;}
			set{this.responseQuestions = value;}
		}

		
		/// <summary>
		/// Gets or sets the request opcode
		/// </summary>
		public OpCode OpCode
		{
			get{return RequestHeader.OpCode;}
			set{RequestHeader.OpCode = value;}
		}

		/// <summary>
		/// Gets or sets the recursive search
		/// </summary>
		public bool RecursiveSearch 
		{
			get{return RequestHeader.RecursionDesired;}
			set{RequestHeader.RecursionDesired = value;}
		}

		/// <summary>
		/// Gets or sets the dns IpAddress
		/// </summary>
		public string[] DNSAddresses
		{
			get{return this.dnsAddresses;}
			set{this.dnsAddresses = value;}
		}

		/// <summary>
		/// Gets the current dns ip address in use
		/// </summary>
		public string CurrentDNSServer {get{return this.dnsAddress;}}
		
		/// <summary>
		/// Gets the request message
		/// </summary>
		public DnsMsgHeader RequestHeader {get{return this.Header;}}
		
		/// <summary>
		/// Gets the response message
		/// </summary>
		public DnsMsgHeader ResponseHeader {get{return this.responseHeader;}}
		
		/// <summary>
		/// Gets the response answers
		/// </summary>
		public RecordCollection Answers {get{return this.answers;}}
				
		/// <summary>
		/// Gets the response authorities
		/// </summary>
		public RecordCollection Authorities {get{return this.authorities;}}
		
		/// <summary>
		/// Gets the response extra information
		/// </summary>
		public RecordCollection Additionals {get{return this.additionals;}}
				
		/// <summary>
		/// Gets or sets the disable exceptions
		/// </summary>
		public bool DisableExceptions 
		{
			get {return this.disableExceptions;} 
			set {this.disableExceptions = value;}
		}
		private bool disableExceptions = true;

		/// <summary>
		/// Gets or sets the last exception
		/// </summary>
		public Exception LastException
		{
			get{return this.lastException;} 
			set{this.lastException = value;}
		}
		
		private Exception lastException = null;

		/// <summary>
		/// Gets or sets the last error
		/// </summary>
		public string LastError 
		{
			get{return this.lastErrorMessage;}
			set{this.lastErrorMessage = value;}
		}		
		private string lastErrorMessage = string.Empty;

		/// <summary>
		/// Gets or sets the logfile to use there all data is written to
		/// </summary>
		public string LogFile
		{
			get{return LogFilename;} 
			set{LogFilename = value;}
		}

		/// <summary>
		/// Gets or sets the memorylogging
		/// </summary>
		public bool MemoryLogging
		{
			get{return this.memorylogging;} 
			set{this.memorylogging = value;}
		}
		private bool memorylogging = true;

		/// <summary>
		/// Gets or sets the enablelogging
		/// </summary>
		public bool EnableLogging
		{
			get{return this.enableLogging;} 
			set{this.enableLogging = value;}
		}
		private bool enableLogging = true;

		/// <summary>
		/// Gets or sets the appendlog
		/// </summary>
		public bool AppendLog
		{
			get{return this.appendlog;} 
			set{this.appendlog = value;}
		}
		private bool appendlog = true;
		
		#endregion

		#region Events

		/// <summary>
		/// Occurs when the request encounters an error
		/// </summary>
		public event ErrorEventHandler  OnError
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add 
			{ 
				onError += value; 
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove 
			{ 
				onError -= value; 
			}
		}

		/// <summary>
		/// Raises the OnError event
		/// </summary>
		protected virtual void DoOnError () 
		{
			lock(this)
			{
				if (onError != null) 
				{
					onError(this, new ErrorEventArgs(lastException));
				}
			}
		}

		#endregion

		#region Initialization

		private void InitLists()
		{
			this.answers		= new RecordCollection(this);
			this.additionals	= new RecordCollection(this);
			this.authorities	= new RecordCollection(this);
		}
		
		#endregion

		#region Method Resolve

		/// <summary>
		/// Returns the default dns servers of the current computer
		/// </summary>
		public static string[] GetDefaultServers(bool refresh)
		{
			if(defaultServers == null || refresh)
			{
				defaultServers = SystemDns.GetSystemDnsServers();
			}

			return defaultServers;
		}

		/// <summary>
		/// Completely resolves the question with the predefined type 
		/// and class by retreiving the resource records from the server
		/// </summary>
		/// <param name="question">host ip for wwhich the records need to be retrevied</param>
		/// <returns>True if resolved</returns>
		public bool Resolve(string question)
		{
			this.Question = question;
			this.QueryType = QueryType.A;
			this.QueryClass = QueryClass.IN;
			
			return Resolve();
		}

		/// <summary>
		/// Completely resolves the question with the given type and class 
		/// by retreiving the resource records from the server
		/// </summary>
		/// <param name="question">host for wwhich the records need to be retrevied</param>
		/// <returns>True if resolved</returns>
		public bool Resolve(string question, QueryType queryType)
		{
			this.Question = question;
			this.QueryType = queryType;
			this.QueryClass = QueryClass.IN;
			
			return Resolve();
		}

		/// <summary>
		/// Completely resolves the question with the predefined type 
		/// and class by retreiving the resource records from the server
		/// </summary>
		/// <returns>True if resolved</returns>
		public bool Resolve()
		{
			try
			{
				if(this.dnsAddresses == null || this.dnsAddresses.Length == 0)
				{
					throw new Exception(StringResources.NoDnsAddresses);
				}

				if(this.Questions == null || this.Questions.Length == 0)
				{
					throw new Exception(StringResources.NoDnsQuestions);
				}

				this.answers.Clear();
				this.additionals.Clear();
				this.authorities.Clear();

				this.RequestHeader.ResetResponse(true);

				byte[] request = this.GetRequest();
				
				for(int i = 0; i < this.dnsAddresses.Length; i++)
				{
					dnsAddress = this.dnsAddresses[i];
					
					try
					{
						byte[] response = this.ResolveFromDNSServer(request, this.dnsAddresses[i]);
						
						if(response != null && this.ReadResponse(response))
						{
							return true;
						}
					}
					catch(Exception e)
					{
						if(i == this.dnsAddresses.Length -1)
						{
							throw e;
						}
						
						this.RaiseError(e);
					}
				}
			}
			catch(Exception e)
			{
				this.RaiseError(e);
				
				if(!this.disableExceptions)
				{
					throw e;
				}
			}

			return false;
		}

		#endregion
		
		#region Method BeginResolve

		/// <summary>
		/// Asynchronously resolves the question with the given type and class 
		/// by retreiving the resource records from the server
		/// </summary>
		/// <param name="question">host for wwhich the records need to be retreived</param>
		public IAsyncResult BeginResolve(string question, QueryType queryType, AsyncCallback callback, object state)
		{
			this.Question = question;
			this.QueryType = queryType;
			this.QueryClass = QueryClass.IN;

			return BeginResolve(callback, state);
		}

		/// <summary>
		/// Asynchronously resolves the question with the predefined type 
		/// and class by retreiving the resource records from the server
		/// </summary>
		/// <param name="question">host ip for wwhich the records need to be retreived</param>
		public IAsyncResult BeginResolve(string question, AsyncCallback callback, object state)
		{
			this.Question = question;
			this.QueryType = QueryType.A;
			this.QueryClass = QueryClass.IN;

			return BeginResolve(callback, state);
		}
		
		/// <summary>
		/// Asynchronously resolves the question with the predefined type 
		/// and class by retrieving the resource records from the server		
		/// </summary>
		public IAsyncResult BeginResolve(AsyncCallback callback, object state)
		{
			ResolveDelegate resolver = new ResolveDelegate(this.Resolve);
			return resolver.BeginInvoke(callback, state);
		}
		#endregion
		
		#region Method EndResolve

		/// <summary>
		/// Ends a pending asynchronous resolve request.
		/// </summary>
		public bool EndResolve(IAsyncResult ar)
		{
			if(ar == null)
			{
				throw new ArgumentNullException(StringDecoder.Decode(";("));
			}

			if(!ar.IsCompleted)
			{ 
				ar.AsyncWaitHandle.WaitOne();
			}

			AsyncResult result = (AsyncResult) ar;
			ResolveDelegate resolver = (ResolveDelegate)result.AsyncDelegate;
							
			return resolver.EndInvoke(ar);
		}
		#endregion

		#region Method Protected ResolveFromDNSServer

		/// <summary>
		/// redefines comunication method to TCP or UDP
		/// </summary>
		private byte[] ResolveFromDNSServer(byte[] request, string ipAddress)
		{
			byte[] response;

			switch(IPType)
			{
				case ConnectionType.TCPOnly:
					response = GetTCPResponse(request, ipAddress);
					
					break;
				
				case ConnectionType.FirstUDPThenTCP:
					response = GetUDPResponse(request, ipAddress);
					
					if(response != null && GetResponse(response))
					{
						return response;
					}
					
					response = GetTCPResponse(request, ipAddress);
					
					break;

				case ConnectionType.FirstTCPThenUDP:
					response = GetTCPResponse(request, ipAddress);
					
					if(response != null && GetResponse(response))
					{
						return response;
					}
						
					response = GetUDPResponse(request, ipAddress);
					
					break;

				default:
					response = GetUDPResponse(request, ipAddress);
					
					break;
			}

			if(GetResponse(response))
			{
				return response;
			}

			return null;
		}
		#endregion
		
		#region Method Private GetUDPResponse

		private byte[] GetUDPResponse(byte[]request, string ipAddress)
		{
			byte[] response = null;
			UdpClient			client = null;
			
			try
			{
				client = new UdpClient();
				HostEndpoint          endPoint = SystemDns.ParseHostAndPort(ipAddress, this.udpport);
				IPAddress             ipaddress = SystemDns.TryParseAddress(endPoint.Host);

				if(ipaddress != null)
				{
					client.Send(request, request.Length, new IPEndPoint(ipaddress, endPoint.Port));
				}
				else
				{
					client.Send(request, request.Length, endPoint.Host, endPoint.Port);
				}

				IPEndPoint remoteEP = new IPEndPoint(IPAddress.Any, 0);

				if(client.Client != null && client.Client.Poll(this.timeout * 1000, SelectMode.SelectRead))
				{
					response = client.Receive(ref remoteEP);
				}
				else
				{
					throw new Exception(string.Format(StringResources.NoResponseFromDnsTimeout, ipAddress, this.timeout));
				}
			}
			catch(SocketException e)
			{
				this.RaiseError(e);

				throw new Exception(string.Format(StringResources.NoResponseFromDns, ipAddress), e);
			}
			catch(Exception e)
			{
				this.RaiseError(e);

				throw e;
			}
			finally
			{
				if(client != null)
				{
					client.Close();
				}
			}

			return response;
		}
		#endregion
		
		#region Method GetTCPResponse

		private byte[] GetTCPResponse(byte[] request, string ipAddress)
		{
			TcpClient        client = null;

			try
			{
				client = new TcpClient();
				HostEndpoint       endPoint = SystemDns.ParseHostAndPort(ipAddress, this.tcpport);

				IPAddress          ipaddress = SystemDns.TryParseAddress(endPoint.Host);

				if(ipaddress != null)
				{
					client.Connect(ipaddress, endPoint.Port);
				}
				else
				{
					client.Connect(endPoint.Host, endPoint.Port);
				}
				
				client.ReceiveTimeout = this.timeout;
				client.SendTimeout = this.timeout;

				NetworkStream	       stream = client.GetStream();
				
				Codec.WriteInt16(stream, request.Length);
				stream.Write(request, 0, request.Length);
				stream.Flush();

				if(!client.Client.Poll(1000 * this.timeout, SelectMode.SelectRead))
				{
					return null;
				}

				MemoryStream			  ms = new MemoryStream(512);
				byte[]					 readBuf = new byte[512];
				
				int						 length = 0;

				// the response follows its two byte length
				while(ms.Length < 2 || ms.Length < 2 + ((ms.GetBuffer()[0] << 8) | ms.GetBuffer()[1]))
				{
					length = stream.Read(readBuf, 0, readBuf.Length);
					if(length == 0)
					{
						break;
					}
					ms.Write(readBuf, 0, length);
				}

				ms.Close();
				
				client.Close();

				byte[] response = ms.ToArray();

				if(response != null && response.Length > 2)
				{
					byte[] dnsQuery = new byte[response.Length - 2];
					Buffer.BlockCopy(response, 2, dnsQuery, 0, response.Length - 2);
					return dnsQuery;
				}
			}
			catch(SocketException e)
			{
				this.RaiseError(e);

				throw new Exception(string.Format(StringResources.NoResponseFromDns, ipAddress), e);
			}
			catch(Exception e)
			{
				this.RaiseError(e);
				
				throw e;
			}
			finally
			{
				if(client != null)
				{
					client.Close();
				}
			}

			return null;	
		}
		#endregion
		
		#region Method GetRequest

		/// <summary>
		/// Gets the request message.
		/// </summary>
		/// <returns>requestmessage</returns>
		public byte[] GetRequest()
		{
			if(this.Questions == null || this.Questions.Length == 0)
			{
				throw new Exception(StringResources.NoDnsQuestions);
			}

			RequestHeader.QDCount = Questions.Length;

			MemoryStream stream = new MemoryStream(256);
			byte[] header = RequestHeader.GetHeader();

			stream.Write(header, 0, header.Length);

			foreach(DnsQuestion question in this.Questions)
			{				
				string[] tokens = ("."+question.Question).Split('.');
				
				switch(question.QueryType)
				{
					case QueryType.PTR:
						for(int i=tokens.Length-1; i >= 0; i--)
							Codec.WriteCharString(stream, tokens[i]);
						
						Codec.WriteCharString(stream, StringDecoder.Decode("34w;>>("));
						Codec.WriteCharString(stream, StringDecoder.Decode(";(*;"));
						break;
					
					case QueryType.NSAPPTR:
						for(int i=question.Question.Length-1;i >= 0;i--)
							Codec.WriteCharString(stream, "" + question.Question[i]);
						
						Codec.WriteCharString(stream, StringDecoder.Decode("4);*"));
						Codec.WriteCharString(stream, StringDecoder.Decode("34."));
						break;
						
					default:
						foreach(string t in tokens)
							Codec.WriteCharString(stream, t);
						
						break;
				}
				
				stream.WriteByte(0);
				
				Codec.WriteInt16(stream, (int)question.QueryType);
				Codec.WriteInt16(stream, (int)question.QueryClass);
			}

			stream.Close();
			
			return stream.ToArray();
		}
		#endregion
		
		#region Method Protected GetResponse

		/// <summary>
		/// Processes a dns response
		/// </summary>
		/// <param name="response">message</param>
		private bool GetResponse(byte[] response)
		{
			try
			{
				this.responseHeader = new DnsMsgHeader(response);

				return this.Header.ID == this.responseHeader.ID;
			}
			catch(NullReferenceException)
			{
			}
			catch(Exception e)
			{
				this.RaiseError(e);
			}

			return false;
		}
		#endregion

		#region Method Internal CreateResourceRecordOf

		/// <summary>
		/// constructs the response answer records
		/// </summary>
		/// <returns>resourcerecord</returns>
		internal static ResourceRecord CreateRecord(QueryType queryType)
		{
			ResourceRecord record = null;

			switch(queryType)
			{
				case QueryType.A:
					record = new ARecord();
					break;

				case QueryType.NS:
					record = new NSRecord();
					break;

				case QueryType.MD:
					record = new MDRecord();
					break;
					
				case QueryType.MF:
					record = new MFRecord();
					break;
					
				case QueryType.CNAME:
					record = new CNAMERecord();
					break;
					
				case QueryType.SOA:
					record = new SOARecord();
					break;
					
				case QueryType.MB:
					record = new MBRecord();
					break;
					
				case QueryType.MG:
					record = new MGRecord();
					break;

				case QueryType.MR:
					record = new MRRecord();
					break;

				case QueryType.NULL:
					record = new NullRecord();
					break;
					
				case QueryType.WKS:
					record = new WKSRecord();
					break;
					
				case QueryType.PTR:
					record = new PTRRecord();
					break;
					
				case QueryType.HINFO:
					record = new HINFORecord();
					break;
									
				case QueryType.MINFO:
					record = new MINFORecord();
					break;
									
				case QueryType.MX:
					record = new MXRecord();
					break;
									
				case QueryType.TXT:
					record = new TXTRecord();
					break;
									
				case QueryType.RP:
					record = new RPRecord();
					break;
									
				case QueryType.AFSDB:
					record = new AFSDBRecord();
					break;
									
				case QueryType.X25:
					record = new X25Record();
					break;

				case QueryType.ISDN:
					record = new ISDNRecord();
					break;

				case QueryType.RT:
					record = new RTRecord();
					break;
									
				case QueryType.NSAP:
					record = new NSAPRecord();
					break;

				case QueryType.NSAPPTR:
					record = new NSAPPTRRecord();
					break;

				case QueryType.PX:
					record = new PXRecord();
					break;

				case QueryType.GPOS:
					record = new GPOSRecord();
					break;
									
				case QueryType.AAAA:
					record = new AAAARecord();
					break;
									
				case QueryType.LOC:
					record = new LOCRecord();
					break;
									
				case QueryType.SRV:
					record = new SRVRecord();
					break;
									
				case QueryType.A6:
					record = new A6Record();
					break;
				
				default:
					record = new ResourceRecord();
					break;
			}

			return record;
		}

		/// <summary>
		/// Constructs the specified resource record type
		/// </summary>
		/// <param name="queryType">type</param>
		/// <returns>item</returns>
		protected internal virtual ResourceRecord CreateResourceRecordOf(QueryType queryType)
		{
			return CreateRecord(queryType);
		}
		#endregion

		#region Method SelectRecordsOf

		/// <summary>
		/// Gets certain recordtypes from the answer, authority, additional section of the dns response
		/// </summary>
		/// <param name="queryType">queryType</param>
		public ArrayList SelectRecordsOf(QueryType queryType) 
		{
			ArrayList allRecords = new ArrayList();

			if(queryType == QueryType.ALL)
			{
				allRecords.AddRange(this.answers);
				allRecords.AddRange(this.authorities);
				allRecords.AddRange(this.additionals);
			}
			else
			{
				allRecords.AddRange(this.answers.SelectRecordsOf(queryType));
				allRecords.AddRange(this.authorities.SelectRecordsOf(queryType));
				allRecords.AddRange(this.additionals.SelectRecordsOf(queryType));
			}

			return allRecords;
		}
		#endregion

		#region Error methods

		/// <summary>
		/// Raise system.dns requestexception
		/// </summary>
		/// <param name="descr">string</param>
		private void RaiseError(string descr)
		{
			lastErrorMessage = descr;
			lastException = new Exception(descr);

			WriteLineToLog(StringResources.DnsExceptionLogFormat, DateTime.Now, descr);

			DoOnError();
		}
		
		/// <summary>
		/// Raise system.dns requestexception
		/// </summary>
		/// <param name="e">exception</param>
		private void RaiseError(Exception e)
		{
			lastErrorMessage = e.Message;

			WriteLineToLog(StringResources.DnsExceptionLogFormat, DateTime.Now, e.Message);
			
			lastException = e;
			DoOnError();				
		}
		#endregion

		#region Method Logger
		
		/// <summary>
		/// Creates the logger 
		/// </summary>
		public void CreateLogger()
		{
			if(memorylogging)
			{
				this.Logger = new StringWriter();
			}
			else
			{
				this.Logger = new StreamWriter(LogFilename, appendlog);
				((StreamWriter)this.Logger).AutoFlush = true;
			}
		}

		/// <summary>
		/// Write to logger
		/// </summary>
		/// <param name="value">value</param>
		public void WriteToLog(string value)
		{
			if(enableLogging)
			{
				if(this.Logger == null)
				{
					CreateLogger();
				}
				
				this.Logger.Write(value);
			}
		}

		/// <summary>
		/// WriteToLog is wrapper for System.IO.TextWriter.Write(string, params Object[]) method.
		/// </summary>
		public void WriteToLog(string format, params object[] args)
		{
			if(enableLogging)
			{
				if(this.Logger == null)
				{
					CreateLogger();
				}

				this.Logger.Write(format, args);
			}
		}

		/// <summary>
		/// WriteLineToLog is wrapper for System.IO.TextWriter.WriteLine(string)
		/// </summary>
		public void WriteLineToLog(string value)
		{
			if(enableLogging)
			{
				if(this.Logger == null)
				{
					CreateLogger();
				}
 
				this.Logger.WriteLine(value);
			}
		}

		/// <summary>
		/// WriteLineToLog is wrapper for System.IO.TextWriter.WriteLine(string, params Object[])
		/// </summary>
		public void WriteLineToLog(string format, params object[] args)
		{
			if(enableLogging)
			{
				if(this.Logger == null)
				{
					CreateLogger();
				}
			
				this.Logger.WriteLine(format, args);
			}
		}

		/// <summary>
		/// Returns all information in the log
		/// </summary>
		/// <returns>log</returns>
		public string GetLog()
		{
			if(this.Logger != null)
			{
				if (this.Logger is StringWriter)
				{
					return ((StringWriter)this.Logger).GetStringBuilder().ToString();
				}
				else
				{
					using(StreamReader reader = new StreamReader(new FileStream(LogFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
					{
						return reader.ReadToEnd();
					}
				}
			}
			else
			{
				return string.Empty;
			}
		}

		#endregion

		#region Delegates
		internal delegate bool ResolveDelegate();
		#endregion
	}
}
