/*
 * Holds one network interface's address data and reduces the interface-type text to ethernet or
 * wireless where it can. The constructor does this reduction once; isEthernet, isWireless and
 * ToString only read the stored values.
 */
using System;
using System.Linq;
using System.Text;

namespace TestJava
{
    public class NaslovIP
    {
        public string IP { get; private set; }
        public string GatewayIP { get; private set; }

        private const string ETHERNET = "ethernet";
        private const string WIRELESS = "wireless";

        public string VrstaVmesnika { get; private set; }

        public bool IsDHCP { get; private set; }

        public string Hostname { get; private set; }

        public string DNSSuffix { get; private set; }

        public NaslovIP(string ipNaslov, string ipGateway, string vrsta, bool dhcp, string hostname, string dnsSuffix)
        {
            IP = ipNaslov;
            GatewayIP = ipGateway;
            // The type is lowercased first, so matching ignores case. Text containing
            // wireless80211 ends as wireless even if it also contains ethernet, since that check
            // runs second; any other text stays lowercased as given. A null type throws here.
            VrstaVmesnika = vrsta.ToLower();
            if (VrstaVmesnika.IndexOf(ETHERNET) != -1) VrstaVmesnika = ETHERNET;
            if (VrstaVmesnika.IndexOf("wireless80211") != -1) VrstaVmesnika = WIRELESS;
            IsDHCP = dhcp;
            Hostname = hostname;
            DNSSuffix = dnsSuffix;
        }

        public bool isEthernet()
        {
            return VrstaVmesnika.Equals(ETHERNET);
        }

        public bool isWireless()
        {
            return VrstaVmesnika.Equals(WIRELESS);
        }

        /// <summary>
        /// One labelled line per field, each ending in a bare line feed rather than the platform
        /// newline.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("");
            builder.Append("[Local IP]\n");
            builder.AppendFormat("-- IP: {0}\n", IP);
            builder.AppendFormat("-- Gateway IP: {0}\n", GatewayIP);
            builder.AppendFormat("-- Interface type: {0}\n", VrstaVmesnika);
            builder.AppendFormat("-- Uses DHCP: {0}\n", IsDHCP);
            builder.AppendFormat("-- Hostname: {0}\n", Hostname);
            builder.AppendFormat("-- DNS suffix: {0}\n", DNSSuffix);
            return builder.ToString();
        }
    }
}
