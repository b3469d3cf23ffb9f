/*
 * Parses a raw DNS response into the resolver's header, question array and three record
 * collections, walking the message with one shared byte offset. ReadResponse reads the questions,
 * then hands the same offset to ReadRecords for the answer, authority and additional sections, so
 * each section starts where the last one ended. A server error code is reported through RaiseError
 * and gives false only after all records are stored, so they stay readable even then.
 */
using System;
using jallaTia.Net.Dns.Records;
using jallaTia.Net.Dns.Utils;

namespace jallaTia.Net.Dns
{
	public partial class DnsResolver
	{
		#region Method ReadResponse

		/// <summary>
		/// Reads the question, answer, authority and additional sections of a dns response
		/// </summary>
		/// <param name="response">message</param>
		/// <returns>True if the server answered without error</returns>
		private bool ReadResponse(byte[] response)
		{
			this.responseHeader = new DnsMsgHeader(response);

			// The fixed DNS header takes the first 12 bytes, and the question section begins right
			// after it.
			int position = 12;

			this.responseQuestions = new DnsQuestion[this.responseHeader.QDCount];

			for(int i = 0; i < this.responseQuestions.Length; i++)
			{
				string name = Codec.ExtractDomain(response, ref position);
				QueryType type = (QueryType)Codec.ExtractInt16(response, ref position);
				QueryClass queryClass = (QueryClass)Codec.ExtractInt16(response, ref position);

				this.responseQuestions[i] = new DnsQuestion(name, type, queryClass);
			}

			// Only the records of the response read last stay: an earlier server's answer goes.
			this.answers.Clear();
			this.authorities.Clear();
			this.additionals.Clear();

			// These three calls must stay in this order, because position is passed by ref and
			// each section starts where the previous one ended.
			ReadRecords(response, ref position, this.responseHeader.ANCount, this.answers);
			ReadRecords(response, ref position, this.responseHeader.NSCount, this.authorities);
			ReadRecords(response, ref position, this.responseHeader.ARCount, this.additionals);

			if(this.responseHeader.ServerResponse != ResponseCode.NoError)
			{
				this.RaiseError(string.Format(StringResources.DnsServerResponse, this.dnsAddress, this.responseHeader.ServerResponse));

				return false;
			}

			return true;
		}

		private void ReadRecords(byte[] response, ref int position, int count, RecordCollection records)
		{
			for(int i = 0; i < count; i++)
			{
				string name = Codec.ExtractDomain(response, ref position);
				QueryType type = (QueryType)Codec.ExtractInt16(response, ref position);
				ResourceRecord record = this.CreateResourceRecordOf(type);

				record.name = name;
				record.queryType = type;
				record.queryClass = (QueryClass)Codec.ExtractInt16(response, ref position);
				record.ttl = Codec.ExtractUInt32(response, ref position);
				record.rdatalength = Codec.ExtractInt16(response, ref position);

				// end is fixed before parsing so that position = end below moves to the next
				// record whatever the parser consumed; for example, rdatalength 10 read at offset
				// 50 puts the next record at 60.
				int end = position + record.rdatalength;

				record.ParseResourceData(response, ref position, record.rdatalength);
				record.CalculateExpirationDate();

				position = end;
				records.Add(record);
			}
		}

		#endregion
	}
}
