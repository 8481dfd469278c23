// Stand-in for the manikin's simulator SDK, which is not to be had here: it holds only the members
// that riApp-tool calls. The manikin at a host is the text file of that name in the folder named by
// the environment variable MANIKIN_DIR, one name=value a line.
using System;
using System.Collections.Generic;
using System.IO;

namespace LaerdalSimulatorAPI
{
    public static class Tools
    {
        public static IManikin CreateManikin(object owner, object settings)
        {
            return new Manikin();
        }
    }

    public interface IManikin
    {
        void Connect(string host, Action<object> onEvent);
        Parameter GetParameter(string name);
        void Disconnect();
    }

    public class Parameter
    {
        public object ObjectValue { get; set; }
    }

    public class Manikin : IManikin
    {
        private Dictionary<string, string> values;

        /// <summary>
        /// Throws, as for a manikin that can't be reached, when the host has no file.
        /// </summary>
        public void Connect(string host, Action<object> onEvent)
        {
            values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(Environment.GetEnvironmentVariable("MANIKIN_DIR"), host)))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        /// <summary>
        /// Throws for a name that the manikin lacks.
        /// </summary>
        public Parameter GetParameter(string name)
        {
            return new Parameter { ObjectValue = values[name] };
        }

        public void Disconnect()
        {
            values = null;
        }
    }
}
