/*
 * Holds one mail exchanger: its host name, its preference and the IP addresses found for it.
 * Building it from an MXRecord first looks among A records the DnsResolver already holds, and only
 * issues a fresh A query when none match and the caller allows it. For XML, addresses travel as
 * strings through IPAddresses, which converts to and from the ignored AddressList.
 */
namespace jallaTia.Net.Mail.MXValidate
{
    using jallaTia.Net.Dns;
    using jallaTia.Net.Dns.Records;
    using System;
    using System.Collections;
    using System.Net;
    using System.Xml.Serialization;

	
    public class MXServer
    {
        public MXServer()
        {
        }

        
        /// <summary>
        /// A null mxRecord raises ArgumentNullException, while a null dnsResolver simply leaves the
        /// address list empty.
        /// </summary>
        internal MXServer(MXRecord mxRecord, DnsResolver dnsResolver, bool issueIPAddressResolve)
        {
            if (mxRecord == null)
            {
                throw new ArgumentNullException(StringDecryptor.Decrypt("7\"\u0008?95(>"));
            }
            
            domainName = mxRecord.Exchange;
            preference = mxRecord.Preference;
            addressList = ResolveAddresses(domainName, dnsResolver, issueIPAddressResolve);
        }

        
        /// <summary>
        /// The array is stored as given, so a null ipAddresses leaves AddressList null.
        /// </summary>
        public MXServer(string exchange, int preference, IPAddress[] ipAddresses)
        {
            domainName = exchange;
            this.preference = preference;
            addressList = ipAddresses;
        }

        [XmlAttribute("name")]
        public string DomainName
        {
            get
            {
                return domainName;
            }
            set
            {
                domainName = value;
            }
        }

        [XmlAttribute("preference")]
        public int Preference
        {
            get
            {
                return preference;
            }
            set
            {
                preference = value;
            }
        }

        /// <summary>
        /// Each get builds a new string array, and each set parses the strings into a new
        /// AddressList.
        /// </summary>
        [XmlArrayItem("IP")]
        public string[] IPAddresses
        {
            get
            {
                return this.GetIPAddressStrings();
            }
            set
            {
                this.SetIPAddressStrings(value);
            }
        }

        [XmlIgnore()]
        public IPAddress[] AddressList
        {
            get
            {
                return addressList;
            }
            set
            {
                addressList = value;
            }
        }

        /// <summary>
        /// Returns cached A-record matches when there are any. With none, it calls Resolve only if
        /// issueResolve is true and rescans when Resolve reports success. A null resolver, no match
        /// or any exception from Resolve all give an empty array, never null.
        /// </summary>
        internal static IPAddress[] ResolveAddresses(string hostName, DnsResolver resolver, bool issueResolve)
        {
            if (resolver != null)
            {
                IPAddress[] addresses = CollectAddresses(hostName, (ARecord[]) resolver.SelectRecordsOf(QueryType.A).ToArray(typeof(ARecord)));

                if (addresses.Length == 0)
                {
                    try
                        {
                            if (issueResolve && resolver.Resolve(hostName, QueryType.A))
                                return CollectAddresses(hostName, (ARecord[]) resolver.SelectRecordsOf(QueryType.A).ToArray(typeof(ARecord)));
                        }
                        catch
                        {}
                }
                else
                    return addresses;
            }
            
            return new IPAddress[0];
        }


        /// <summary>
        /// Keeps the IP of each non-null record whose Name equals hostName, ignoring case. A null
        /// records array, or any other exception raised during the scan, is swallowed and produces
        /// an empty result.
        /// </summary>
        internal static IPAddress[] CollectAddresses(string hostName, ARecord[] records)
        {
            try
            {
        
                ArrayList addresses = new ArrayList();
                
                for(int index=0;index<records.Length;index++)
                    if (records[index] != null)
                        if (string.Compare(records[index].Name, hostName, true, EndPointResolver.Culture)==0)
                            addresses.Add(records[index].IP);
                
                // The ArrayList is converted back to a typed array, and only when something
                // matched.
                if (addresses.Count>0)
                    return (IPAddress[]) addresses.ToArray(typeof (IPAddress));
        
            }
            catch
            {}
            
            return new IPAddress[0];
        }
        
        
        private string[] GetIPAddressStrings()
        {
        
            string[] result = new string[addressList.Length];
            
            for(int index = 0; index < result.Length; index++)
                result[index] = addressList[index].ToString();
            
            return result;
        
        }
        
        
        /// <summary>
        /// A null or empty input resets to an empty array rather than null, so the getter and
        /// ToString keep working.
        /// </summary>
        private void SetIPAddressStrings(string[] values)
        {
            
            if (values == null || (values.Length < 1))
            {
                addressList = new IPAddress[] {};
                return;
            }
        
            // The field is replaced before parsing begins. If a string fails IPAddress.Parse with
            // a FormatException, the entries after it stay null.
            addressList = new IPAddress[values.Length];
            
            for(int index = 0; index < values.Length; index++)
                addressList[index] = IPAddress.Parse(values[index]);
        
        }



        public override string ToString()
        {
            // Produces one line with the preference, the host name, and the addresses joined by a
            // separator.
            return string.Format(StringDecryptor.Decrypt("\n(?<?(?49?`z!j'vz\u001E57;34\u0014;7?`z!k'vz\u0013\nz\u001B>>(?))?)`z!h'"), preference, domainName, string.Join(StringDecryptor.Decrypt("az"), this.GetIPAddressStrings()));
        }

        private string domainName;

        private int preference;

        
        /// <summary>
        /// Starting empty lets a server built with the parameterless constructor serialize and
        /// print without addresses.
        /// </summary>
        private IPAddress[] addressList = new IPAddress[0];
    }
}
