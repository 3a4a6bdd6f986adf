// Replacement for the Plossum.CommandLine package (not served here), written from the Downloader's Options and
// Program: attributes that mark the options, and a parser that fills the attributed properties from the
// process's arguments (/name:value or -name:value, a bool option as a bare flag) and describes its usage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Plossum.CommandLine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CommandLineManagerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CommandLineOptionAttribute : Attribute
    {
        /// <summary>The option's name; the property's name when unset.</summary>
        public string Name { get; set; }

        /// <summary>Other names of the option, separated by commas or spaces.</summary>
        public string Aliases { get; set; }

        public string Description { get; set; }

        public int MinOccurs { get; set; }
    }

    public class CommandLineParser
    {
        private readonly object _target;
        private readonly List<(PropertyInfo Property, CommandLineOptionAttribute Attribute, string[] Names)> _options;
        private readonly List<string> _errors = new List<string>();

        public CommandLineParser(object target)
        {
            _target = target;
            _options = target.GetType().GetProperties()
                .Select(p => (Property: p, Attribute: p.GetCustomAttribute<CommandLineOptionAttribute>()))
                .Where(o => o.Attribute != null)
                .Select(o => (o.Property, o.Attribute,
                    new[] { o.Attribute.Name ?? o.Property.Name }
                        .Concat((o.Attribute.Aliases ?? string.Empty).Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
                        .ToArray()))
                .ToList();
            UsageInfo = new UsageInfo(this);
        }

        public bool HasErrors => _errors.Count > 0;

        public UsageInfo UsageInfo { get; }

        internal IEnumerable<(PropertyInfo Property, CommandLineOptionAttribute Attribute, string[] Names)> Options => _options;

        internal IEnumerable<string> Errors => _errors;

        public void Parse()
        {
            Parse(Environment.GetCommandLineArgs().Skip(1));
        }

        public void Parse(IEnumerable<string> arguments)
        {
            _errors.Clear();
            var occurrences = _options.ToDictionary(o => o.Property, o => 0);

            foreach (var argument in arguments)
            {
                if (argument.Length < 2 || (argument[0] != '/' && argument[0] != '-'))
                {
                    _errors.Add($"Unexpected argument \"{argument}\".");
                    continue;
                }

                var separator = argument.IndexOf(':');
                var name = separator < 0 ? argument.Substring(1) : argument.Substring(1, separator - 1);
                var value = separator < 0 ? null : argument.Substring(separator + 1);

                var option = _options.FirstOrDefault(o => o.Names.Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase)));
                if (option.Property == null)
                {
                    _errors.Add($"Unknown option \"{name}\".");
                    continue;
                }

                if (option.Property.PropertyType == typeof(bool))
                {
                    if (value == null || bool.TryParse(value, out var flag) == false)
                    {
                        if (value != null)
                        {
                            _errors.Add($"Invalid value \"{value}\" for option \"{name}\".");
                            continue;
                        }
                        flag = true;
                    }
                    option.Property.SetValue(_target, flag);
                }
                else if (string.IsNullOrEmpty(value))
                {
                    _errors.Add($"Missing value for option \"{name}\".");
                    continue;
                }
                else
                {
                    option.Property.SetValue(_target, Convert.ChangeType(value, option.Property.PropertyType));
                }
                occurrences[option.Property]++;
            }

            foreach (var option in _options.Where(o => occurrences[o.Property] < o.Attribute.MinOccurs))
                _errors.Add($"Missing required option \"{option.Names[0]}\".");
        }
    }

    public class UsageInfo
    {
        private readonly CommandLineParser _parser;

        internal UsageInfo(CommandLineParser parser)
        {
            _parser = parser;
        }

        public string GetHeaderAsString(int width)
        {
            var assembly = Assembly.GetEntryAssembly();
            var title = assembly?.GetCustomAttribute<AssemblyTitleAttribute>()?.Title ?? assembly?.GetName().Name;
            var lines = new[]
            {
                $"{title} version {assembly?.GetName().Version}",
                assembly?.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright,
                assembly?.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description
            };
            return string.Join(Environment.NewLine, lines.Where(l => !string.IsNullOrEmpty(l)).Select(l => wrap(string.Empty, l, width, 0)));
        }

        public string GetOptionsAsString(int width)
        {
            var names = _parser.Options.Select(o => string.Join(", ", o.Names.Select(n => "/" + n))).ToList();
            var indent = names.Max(n => n.Length) + 4;
            var result = new StringBuilder("Optionen:" + Environment.NewLine);
            foreach (var (option, name) in _parser.Options.Zip(names))
                result.AppendLine(wrap("  " + name.PadRight(indent - 2), option.Attribute.Description, width, indent));
            return result.ToString();
        }

        public string GetErrorsAsString(int width)
        {
            return string.Join(Environment.NewLine, _parser.Errors.Select(e => wrap("* ", e, width, 2)));
        }

        /// <summary>Puts the words of text after prefix, in lines of at most width characters; later lines are indented.</summary>
        private static string wrap(string prefix, string text, int width, int indent)
        {
            var result = new StringBuilder();
            var line = new StringBuilder(prefix);
            foreach (var word in (text ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                if (line.Length > indent && line.Length + 1 + word.Length > width)
                {
                    result.AppendLine(line.ToString().TrimEnd());
                    line.Clear().Append(' ', indent);
                }
                if (line.Length > 0 && line[line.Length - 1] != ' ')
                    line.Append(' ');
                line.Append(word);
            }
            return result.Append(line).ToString();
        }
    }
}
