// Stand-in for the measurement host program, which cannot be had here. It does the host's part and
// no more: it builds the node tree from the plug-in's classes, calls the validators on a user's
// edit, the probe functions, the hardware hooks and the CAN database export. It reads one command
// a line from standard input and prints the result of each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using dravaro;
using IPETRONIK.IPEmotion.Acquisition.MalApi;

namespace dravaro.Host
{
    public static class Program
    {
        private static readonly Dictionary<string, string> Validators = new Dictionary<string, string>
        {
            { "canID", "CanIDValidation" },
            { "expandedCAN", "ExpandedValidation" },
            { "baud", "BaudValidation" },
            { "deviceBaud", "DeviceBaudValidation" },
            { "name", "NameValidation" },
        };

        private static readonly HostNode Root = new HostNode("Configuration", new CWConfiguration(), null);

        public static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length > 0)
                    Run(words);
            }
        }

        private static void Run(string[] words)
        {
            CWConfiguration configuration = (CWConfiguration)Root.Extension;
            switch (words[0])
            {
                case "add":
                    if (words.Length >= 4)
                    {
                        Add(words);
                        return;
                    }
                    break;
                case "set":
                    if (words.Length == 4)
                    {
                        Set(words[1], words[2], ReadValue(words[3]));
                        return;
                    }
                    break;
                case "call":
                    if (words.Length == 3)
                    {
                        Call(words[1], words[2]);
                        return;
                    }
                    break;
                case "detect":
                    configuration.PreDetectHardware();
                    configuration.PostDetectHardware();
                    Console.WriteLine("ok");
                    return;
                case "init":
                    configuration.PreInitHardware();
                    configuration.PostInitHardware();
                    Console.WriteLine("ok");
                    return;
                case "export":
                    foreach (HostNode node in Nodes(Root).Where(n => n.Extension is IMalCanDbExportExtension))
                    {
                        IMalCanDbExportExtension export = (IMalCanDbExportExtension)node.Extension;
                        Console.WriteLine("{0} 0x{1:X} {2} {3} {4} {5} {6}", export.MessageName, export.CanId, export.MessageDlc,
                            export.StartBit, export.BitCount, export.ByteOrder, export.MultiplexerType);
                    }
                    return;
                case "show":
                    Show(Root, 0);
                    return;
            }
            Console.WriteLine("unknown command: " + String.Join(" ", words));
        }

        private static void Add(string[] words)
        {
            HostNode parent = Find(words[1]);
            Type type = typeof(CWConfiguration).Assembly.GetType("dravaro." + words[2]);
            if (parent == null)
                return;
            if (type == null || !typeof(IMalNodeExtension).IsAssignableFrom(type))
            {
                Console.WriteLine("unknown type: " + words[2]);
                return;
            }
            HostNode node = new HostNode(words[3], (IMalNodeExtension)Activator.CreateInstance(type), parent);
            foreach (string assignment in words.Skip(4))
            {
                string[] pair = assignment.Split(new[] { '=' }, 2);
                node.SetParameter(pair[0], ReadValue(pair.Length == 2 ? pair[1] : String.Empty));
            }
            node.Extension.InitAfterUserCreate();
            Console.WriteLine("ok");
        }

        private static void Set(string nodeName, string parameter, object value)
        {
            HostNode node = Find(nodeName);
            if (node == null)
                return;
            string validator;
            MethodInfo method = Validators.TryGetValue(parameter, out validator) ? node.Extension.GetType().GetMethod(validator) : null;
            string answer = method == null ? String.Empty : (string)method.Invoke(node.Extension, new[] { value });
            if (answer.Length > 0)
            {
                Console.WriteLine(answer);
                return;
            }
            if (parameter == "name")
                node.Name = value.ToString();
            else
                node.SetParameter(parameter, value);
            Console.WriteLine("ok");
        }

        private static void Call(string nodeName, string function)
        {
            HostNode node = Find(nodeName);
            if (node == null)
                return;
            MethodInfo method = node.Extension.GetType().GetMethod(function, new[] { typeof(IMalNode[]) });
            if (method == null)
            {
                Console.WriteLine("unknown function: " + function);
                return;
            }
            int sent = node.Commands.Count;
            method.Invoke(node.Extension, new object[] { new IMalNode[] { node } });
            foreach (Tuple<int, int, byte[]> command in node.Commands.Skip(sent))
                Console.WriteLine("command {0} {1} {2}", command.Item1, command.Item2, BitConverter.ToString(command.Item3));
        }

        private static void Show(HostNode node, int depth)
        {
            IEnumerable<string> parts = new[] { node.Name, node.Extension.GetType().Name }
                .Concat(node.Parameters.Select(p => p.Key + "=" + (p.Value is uint ? "0x" + ((uint)p.Value).ToString("X") : p.Value)))
                .Concat(node.StatusErrors.Select(s => "status " + s.Key + ": " + s.Value));
            Console.WriteLine(new string(' ', 2 * depth) + String.Join(" ", parts));
            foreach (HostNode child in node.ChildMalNodeList)
                Show(child, depth + 1);
        }

        private static object ReadValue(string text)
        {
            uint number;
            if (text.StartsWith("0x") && UInt32.TryParse(text.Substring(2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out number))
                return number;
            if (UInt32.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out number))
                return number;
            if (text == "true" || text == "false")
                return text == "true";
            return text;
        }

        private static HostNode Find(string name)
        {
            HostNode node = Nodes(Root).FirstOrDefault(n => n.Name == name);
            if (node == null)
                Console.WriteLine("unknown node: " + name);
            return node;
        }

        private static IEnumerable<HostNode> Nodes(HostNode node)
        {
            return new[] { node }.Concat(node.ChildMalNodeList.SelectMany(child => Nodes((HostNode)child)));
        }
    }
}
