using System.Net;
using jallaTia.Net.Dns.Utils;
using System.Net.Sockets;

namespace jallaTia.Net.Dns
{
	/// <summary>
	/// DNS请求结构
	/// </summary>
	public struct DnsQuestion
	{
		/// <summary>
		/// DNS 名称
		/// </summary>
		public string Question;
		/// <summary>
		/// 请求类型.
		/// </summary>
		public QueryType QueryType;

		/// <summary>
		/// 请求类型(Inter网).
		/// </summary>
		public QueryClass QueryClass;
		
		/// <summary>
		/// 创建一个新的DNS 请求.
		/// </summary>
		/// <param name="question">请求名字.</param>
		/// 
		public DnsQuestion( string question )
		{
			this.Question = question;
			this.QueryType = QueryType.A;
			this.QueryClass = QueryClass.IN;
		}

		/// <summary>
		/// 创建一个新的DNS 请求.
		/// </summary>
		/// <param name="question">请求名字.</param>
		/// <param name="queryType">请求类型.</param>
		public DnsQuestion(string question , QueryType queryType )
		{
			this.Question = question;
			this.QueryType = queryType;
			this.QueryClass = QueryClass.IN;
		}

		/// <summary>
		/// 创建一个新的DNS 请求.
		/// </summary>
		/// <param name="question">请求名字.</param>
		/// <param name="queryType">请求类型.</param>
		/// <param name="queryClass">请求类型(Inter网).</param>
		public DnsQuestion(string question,QueryType queryType,QueryClass queryClass)
		{
			this.Question = question;
			this.QueryType = queryType;
			this.QueryClass = queryClass;
		}
	}
}
