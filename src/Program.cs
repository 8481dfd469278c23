/*
 * Command-line tool that connects to a manikin at the host given as the first argument and treats
 * each later argument as a command or flag. All results go into one ReturnValue, which is printed
 * once at the end as indented JSON, or as XML if /xml appears anywhere among the arguments. A
 * failing command writes to stderr and the other commands still run. Any other failure
 * disconnects, prints the exception and exits with code 1.
 */
using LaerdalSimulatorAPI;
using Newtonsoft.Json;
using System;

namespace riApp_tool
{
    static class Program
    {
        static void Main(string[] args)
        {
            //Ensures correct charset for output
            Console.OutputEncoding = System.Text.Encoding.UTF8;


            // With only a host or no arguments, the usage text is printed and the process returns
            // normally without connecting.
            if(args.Length < 2)
            {
                Help();
                return;
            }

            // This is created outside the try so the catch below can still reach it and
            // disconnect.
            IManikin manikin = Tools.CreateManikin(null, null);

            try
            {
                string host = args[0];

                // The callback passed here ignores its argument.
                manikin.Connect(host, x => { return; });

                bool xmloutput = false;

                ReturnValue ret = new ReturnValue();
                ret.ip = host;

                // Arguments are matched by prefix and case-insensitively, so "GET-LINKBOX-WIFI2"
                // also runs the wifi command. Anything that matches nothing is skipped silently.
                for (int i=1; i< args.Length; i++)
                {
                    if(args[i].StartsWith("/xml",StringComparison.InvariantCultureIgnoreCase))
                    {
                        xmloutput = true;
                    }else if (args[i].StartsWith("get-linkbox-wifi", StringComparison.InvariantCultureIgnoreCase))
                    {
                        try
                        {
                            bool wifi_connected = false;
                            bool wifi_connecting = false;
                            string ssid = "";
                            double signal = -1;

                            ssid = manikin.GetParameter("MM linkboxWifiSSID").ObjectValue.ToString();
                            // Counts as connected only if every bit of mask 11 is set: a state of
                            // 15 gives 15 & 11 = 11, which is true, while 9 gives 9, which is
                            // false.
                            wifi_connected = (int.Parse(manikin.GetParameter("MM linkboxWifiState").ObjectValue.ToString()) & 11) == 11;
                            // Commas become dots before parsing, so a fractional value reads the
                            // same whichever decimal separator the manikin reports.
                            signal = double.Parse(manikin.GetParameter("MM linkboxWifiStatus").ObjectValue.ToString().Replace(",", "."), System.Globalization.CultureInfo.InvariantCulture);

                            ret.AddValue("wifi-connected", wifi_connected.ToString());
                            ret.AddValue("wifi-connecting", wifi_connecting.ToString());
                            // ToString uses the current culture, so this replace keeps a dot as
                            // the decimal separator in the output.
                            ret.AddValue("wifi-signal", signal.ToString().Replace(",","."));
                            ret.AddValue("wifi-ssid", ssid);
                        }
                        catch (Exception ex)
                        {
                            // A failed read is printed to stderr and the loop continues, so the
                            // output on stdout still follows, parseable, and the exit code stays zero.
                            Console.Error.WriteLine(ex);
                        }
                    }
                }

                manikin.Disconnect();
                // Clearing the reference after disconnecting stops the catch from disconnecting a
                // second time if serialization throws.
                manikin = null;

                //We always expect this to be called by another program
                if (!xmloutput)
                    Console.WriteLine(JsonConvert.SerializeObject(ret, Formatting.Indented));
                else
                    Console.WriteLine(ret.ToXMLString());


            }catch(Exception ex)
            {
                if(manikin != null) 
                {
                    try {
                        manikin.Disconnect();
                        manikin = null;
                    }catch { }
                }

                // Unlike per-command errors, this goes to stdout and is followed by exit code 1.
                Console.WriteLine(ex);
                Environment.Exit(1);
            }
        }

        private static void Help()
        {
            Console.WriteLine("riApp-tool");
            Console.WriteLine("Tool to viewing riApp parameters and performing simple changes");
            Console.WriteLine("Usage: ");
            Console.WriteLine("riApp-tool <IP> (/xml) <CMD_1> (<CMD_2> <CMD_3> .. <CMD_N>)");
            Console.WriteLine("CMD:");
            Console.WriteLine("   get-linkbox-wifi");
        }
    }
}
