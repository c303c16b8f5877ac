// Stand-in for Xamarin.Essentials' Connectivity: the network access is read from the machine's network interfaces.
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        Unknown,
        None,
        Local,
        ConstrainedInternet,
        Internet
    }

    public static class Connectivity
    {
        // Internet when an interface other than loopback is up, Local when only loopback is, else None.
        public static NetworkAccess NetworkAccess
        {
            get
            {
                NetworkInterface[] interfaces;
                try
                {
                    interfaces = NetworkInterface.GetAllNetworkInterfaces();
                }
                catch (NetworkInformationException)
                {
                    return NetworkAccess.Unknown;
                }

                var up = interfaces.Where(IsUp).ToList();
                if (up.Any(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                if (up.Any())
                    return NetworkAccess.Local;

                return NetworkAccess.None;
            }
        }

        // Linux reports some working interfaces (loopback, tunnels) with the state "unknown":
        // such an interface counts as up when it has an address that is not link-local.
        static bool IsUp(NetworkInterface i)
        {
            if (i.OperationalStatus == OperationalStatus.Up)
                return true;
            if (i.OperationalStatus != OperationalStatus.Unknown)
                return false;

            try
            {
                return i.GetIPProperties().UnicastAddresses
                    .Any(a => !a.Address.IsIPv6LinkLocal && !a.Address.Equals(IPAddress.None));
            }
            catch (NetworkInformationException)
            {
                return false;
            }
        }
    }
}
