/*
 * Defines two option sets: which order DNS transports are tried in, and a numbered validation
 * level from 0 to 4.
 */
using jallaTia.Net.Dns;

namespace jallaTia.Net.Mail.MXValidate {
    public enum DnsConnectionType {
        UDPOnly,
        FirstUDPThenTCP,
        TCPOnly,
        FirstTCPThenUDP
    }

    public enum ValidationLevel {
        Invalid = 0,
        Pattern = 1,
        Domain = 2,
        SMTPServer = 3,
        Mailbox = 4,
    }
}
