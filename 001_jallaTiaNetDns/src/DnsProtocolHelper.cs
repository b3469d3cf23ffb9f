using System;
using System.Security.Cryptography;
using jallaTia.Net.Dns.Utils;

#region
// DNS告头定义是根据 rfc1035--re1102整理而来.
#endregion
namespace jallaTia.Net.Dns
{
	/// <summary>
	/// 定义DNS解析类名 (Inter网).
	/// </summary>
	public enum QueryClass
	{
		/// <summary>
		/// Internet 数据.
		/// </summary>
		IN = 1,
		/// <summary>
		/// CSNET 类(已被废弃).
		/// </summary>
		CS = 2,
		/// <summary>
		/// CHAOS 类
		/// </summary>
		CH = 3,
		/// <summary>
		/// Hesiod
		/// </summary>
		HS = 4,

		/// <summary>
		/// 未知类型.
		/// </summary>
		UnKnown = 65535
	}

	/// <summary>
	/// 定义DNS客户端连接方式
	/// </summary>
	public enum ConnectionType
	{
		/// <summary>
		/// 仅使用 UDP
		/// </summary>
		UDPOnly,
		/// <summary>
		/// 先使用 UDP 再使用 TCP
		/// </summary>
		FirstUDPThenTCP,
		/// <summary>
		/// 仅使用 TCP
		/// </summary>
		TCPOnly,
		/// <summary>
		/// 先使用 TCP 再使用 UDP
		/// </summary>
		FirstTCPThenUDP
	}

	/// <summary>
	/// 定义DNS消息操作码 (OpCode)
	/// </summary>
	public enum OpCode
	{
		/// <summary>
		/// 标准查询
		/// </summary>
		Query =0,
		/// <summary>
		/// 逆向查询
		/// </summary>
		InverseQuery =1,
		/// <summary>
		/// 服务器状态请求
		/// </summary>
		Status =2,
		/// <summary>
		/// 通知 OpCode
		/// </summary>
		Notify =4,
		/// <summary>
		/// 更新 OpCode
		/// </summary>
		Update =5
	}

	/// <summary>
	/// DNS消息的头
	/// </summary>
	public class DnsMsgHeader
	{
		private OpCode opCode;
		private int identification = 100;
		private ushort flags = 0;
		private int quesCount = 0;
		private int ansCount = 0;
		private int authRecsCount = 0;
		private int addRecsCount = 0;

		/// <summary>
		/// 类的默认构造函数.
		/// </summary>
		public DnsMsgHeader()
		{
			Reset(0);
		}
		/// <summary>
		/// 类重载构造函数.
		/// </summary>
		/// <param name="opcode">操作类型.</param>
		public DnsMsgHeader(OpCode opcode):this()
		{
			this.OpCode = opcode;
		}
		/// <summary>
		/// 类重载构造函数.
		/// </summary>
		/// <param name="id">请求ID.</param>
		/// <param name="opcode">操作类型.</param>
		public DnsMsgHeader(int id,OpCode opcode):this(opcode)
		{
			this.identification=id;
		}


		/// <summary>
		/// 类重载构造函数.
		/// </summary>
		/// <param name="response">接收到的数据报.</param>
		public DnsMsgHeader(byte[] response)
		{
			this.ParseHeader(response);
		}

		/// <summary>
		/// 返回或设置请求标志
		/// </summary>
		public int ID
		{
			get
			{
				return identification;
			}
			set
			{
				identification = value;
			}
		}
		private static int _maxId = 100;
		private static readonly RandomNumberGenerator idRng = new RNGCryptoServiceProvider();
		/// <summary>
		/// 操作类型或来自查询的结果类型
		/// </summary>
		public OpCode OpCode
		{
			get
			{
				int code = ((flags & FlagMasks.OpcodeMask) >> 11) & 15;
				this.opCode = (OpCode) code;
				return this.opCode;
			}
			set
			{
				flags = (ushort) ((((ushort) value << 11) & FlagMasks.OpcodeMask) | (flags & FlagMasks.ClearOpcodeMask));
				this.opCode=value;
			}
		}

		/// <summary>
		/// 指明请求是否为响应( 查询? or 响应? ).
		/// </summary>
		public bool IsResponse
		{
			get
			{
				return (flags & FlagMasks.SignBit) == FlagMasks.SignBit;
			}
			set
			{
				this.flags = (ushort) ( value ? flags | FlagMasks.SignBit : (flags & FlagMasks.ClearSignBit));
			}
		}

		/// <summary>
		/// 指明请求为验证应答( ? ).
		/// </summary>
		public bool AuthoritativeAnswer
		{
			get
			{
				return (this.flags & FlagMasks.Bit10) == FlagMasks.Bit10;
			}
			set
			{
				this.flags = (ushort) ( value ? flags | FlagMasks.Bit10 : (flags & FlagMasks.ClearBit10 ) );
			}
		}

		/// <summary>
		/// 指明响应是否被截取 (Response has been truncated).
		/// </summary>
		public bool HasTruncatedCharacters
		{
			get
			{
				return (this.flags & FlagMasks.Bit9) == FlagMasks.Bit9;
			}
			set
			{
				this.flags = (ushort) ( value ? flags | FlagMasks.Bit9 : (flags & FlagMasks.ClearBit9) );
			}
		}

		/// <summary>
		/// 指明请求是否为递归响应( ? ).
		/// </summary>
		public bool RecursionDesired
		{
			get
			{
				return (this.flags & FlagMasks.Bit8) == FlagMasks.Bit8;
			}
			set
			{
				this.flags = (ushort) ( value ? flags | FlagMasks.Bit8 : (flags & FlagMasks.ClearBit8) );
			}
		}

		/// <summary>
		/// 指明是否支持递归响应(服务器无)
		/// </summary>
		public bool RecursionAvailable
		{
			get
			{
				return (this.flags & FlagMasks.Bit7) == FlagMasks.Bit7;
			}
			set
			{
				this.flags = (ushort) ( value ? flags | FlagMasks.Bit7 : (flags & FlagMasks.ClearBit7));
			}
		}


		/// <summary>
		/// 服务器响应代码(错误号)(Response code for this request).
		/// </summary>
		public ResponseCode ServerResponse
		{
			get
			{
				return (ResponseCode) (flags & FlagMasks.LowNibble);
			}
			set
			{
				flags = (ushort) (((ushort) value & FlagMasks.LowNibble) | (flags & FlagMasks.ClearLowNibble));
			}
		}

		/// <summary>
		/// 与请求相关的queries记录数.
		/// </summary>
		public int QDCount
		{
			get
			{
				return quesCount;
			}
			set
			{
				quesCount = value;
			}
		}
		
		/// <summary>
		/// 响应的RR 总数
		/// </summary>
		public int ANCount
		{
			get
			{
				return ansCount;
			}
			set
			{
				ansCount = value;
			}
		}
		
		/// <summary>
		/// 与响应相关的记录数
		/// </summary>
		public int NSCount
		{
			get
			{
				return authRecsCount;
			}
			set
			{
				authRecsCount = value;
			}
		}

		/// <summary>
		/// 附加响应相关记录数
		/// </summary>
		public int ARCount
		{
			get
			{
				return addRecsCount;
			}
			set
			{
				addRecsCount = value;
			}
		}

		/// <summary>
		/// 生成一个新的随机请求ID,取值范围为100到65535.
		/// </summary>
		internal static int NextId()
		{
			byte[] buffer = new byte[2];
			int id;
			do
			{
				lock( idRng )
				{
					idRng.GetBytes(buffer);
				}
				id = (buffer[0] << 8) | buffer[1];
			}
			while( id < 100 );
			return _maxId = id;
		}


		/// <summary>
		/// 重置DNS头为一个新请求或新响应.
		/// </summary>
		public void Reset(int newId)
		{
			if( newId <= 0 )
			{
				this.identification = DnsMsgHeader.NextId();
			}
			else
			{
				this.identification = newId;
			}

			this.quesCount = 0;
			this.ansCount = 0;
			this.authRecsCount = 0;
			this.addRecsCount = 0;
			this.flags = 0;

			this.ServerResponse = ResponseCode.NoError;
			this.AuthoritativeAnswer = false;
			this.HasTruncatedCharacters = false;
			this.RecursionDesired = true;
			this.RecursionAvailable = false;
			this.OpCode = jallaTia.Net.Dns.OpCode.Query;
		}

		/// <summary>
		/// 为请求创建一个新的ID
		/// </summary>
		public void AssignNewID()
		{
			this.identification = DnsMsgHeader.NextId();
		}

		/// <summary>
		/// 重置DNS头为一个新响应. (内部使用)
		/// 保持 RecursionDesired 属性值不变 .
		/// </summary>
		internal void ResetResponse( bool newId  )
		{
			if(newId)
			{
				this.identification = DnsMsgHeader.NextId();
			}

			// Reset some flags.
			this.ServerResponse = ResponseCode.NoError;
			this.AuthoritativeAnswer = false;
			this.HasTruncatedCharacters = false;
			this.RecursionAvailable = false;
			this.IsResponse = false;
		}

		/// <summary>
		/// 取得请求头
		/// </summary>
		public byte[] GetHeader()
		{
			byte[] data = new byte[12];
			int offset = 0;

			Codec.WriteInt16(data, ref offset, this.identification); // ID
			Codec.WriteInt16(data, ref offset, this.flags); // all flags
			Codec.WriteInt16(data, ref offset, this.quesCount); // QDCOUNT
			Codec.WriteInt16(data, ref offset, 0); // ANCOUNT
			Codec.WriteInt16(data, ref offset, 0); // NSCOUNT
			Codec.WriteInt16(data, ref offset, 0); // ARCOUNT
			return data;
		}

		/// <summary>
		/// 从接收到的数据初始化对象内容
		/// </summary>
		/// <param name="header">接收到的数据</param>
		internal void ParseHeader(byte[] header)
		{
			try 
			{
				int offset = 0;

				identification = Codec.ExtractInt16(header,ref offset);
				flags= Codec.ExtractInt16(header,ref offset);
				quesCount= Codec.ExtractInt16(header,ref offset);
				ansCount= Codec.ExtractInt16(header,ref offset);
				authRecsCount= Codec.ExtractInt16(header,ref offset);
				addRecsCount= Codec.ExtractInt16(header,ref offset);
			}
			catch( Exception ex ) 
			{
                throw new Exception(SR.InvalidDnsMessageHeader + ex.Message, ex);
			}
		}
	}
}
