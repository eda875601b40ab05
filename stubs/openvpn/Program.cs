// STAND-IN for OpenVPN's program, not OpenVPN. The client starts it as Services\openvpn.exe in its folder with
// --config "<file>", finds it by the process name openvpn and ends it to disconnect. It makes no tunnel: it
// checks that the config file is there, says it is up and runs until it is ended. Real use takes OpenVPN's own
// openvpn.exe in its place.
using System;
using System.IO;
using System.Threading;

namespace BRANOBEX.Stubs
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int index = Array.IndexOf(args, "--config");
            string config = index >= 0 && index + 1 < args.Length ? args[index + 1] : null;
            if (config == null || !File.Exists(config))
            {
                Console.Error.WriteLine("Options error: cannot open config file: " + config);
                return 1;
            }
            Console.WriteLine("Initialization Sequence Completed (stand-in, config " + config + ")");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
