using System.Collections.Generic;

namespace LanroLia.Library.Utils
{
    public static class CommandLineParser
    {
        /// <summary>
        /// Basic command line parser to determine options.
        /// Sets final parameters from commandline.
        /// Each key must start with a '-'.
        /// eg: -public -port:5554
        /// args can be set via appSettings, however the appSetting includes the '-' requirement.
        /// eg: &lt;add key="Args" value="-public -port:5554"/&gt;
        /// </summary>
        public static IDictionary<string, string> Parse(string[] args)
        {
            var parameters = new Dictionary<string, string>();

            for (int i = 0; i < args.Length; i++)
            {
                // Trim strips every leading and trailing '-', so -port and --port give the same
                // key.
                var parts = args[i].Trim('-');
                var subParts = "";

                string[] splitParts = parts.Split(':', 2);

                if (splitParts.Length > 1)
                {
                    parts = splitParts[0];
                    subParts = splitParts[1].Trim('\'');
                    subParts = subParts.Trim('\"');
                }
                else
                {
                    // Without a colon, the next argument becomes the value unless it starts with
                    // '-'. When it is used as the value it is skipped. A trailing flag gets an
                    // empty value.
                    var index = i + 1;
                    if (index < args.Length)
                    {
                        subParts = args[index];
                        if (subParts.StartsWith('-'))
                        {
                            subParts = string.Empty;
                        }
                        else
                        {
                            i++;
                        }
                    }
                }

                // Add throws ArgumentException when the same key appears twice.
                parameters.Add(parts, subParts);
            }

            return parameters;
        }
    }
}
