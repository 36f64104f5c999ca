// Stand-in for the host application's SDK: command-line getters. They take the next typed word
// from RhinoApp's command-line input.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.Input
{
    public enum GetResult
    {
        Cancel,
        Option
    }
}

namespace Rhino.Input.Custom
{
    public class CommandLineOption
    {
        internal CommandLineOption(string name)
        {
            LocalName = name;
        }

        public string LocalName { get; }
    }

    public class GetOption
    {
        readonly List<CommandLineOption> _options = new List<CommandLineOption>();
        string _prompt = string.Empty;
        CommandLineOption _option;

        public void SetCommandPrompt(string prompt)
        {
            _prompt = prompt;
        }

        public int AddOption(string englishOption)
        {
            _options.Add(new CommandLineOption(englishOption));
            return _options.Count;
        }

        /// <summary>
        /// Prints the prompt with the options and takes the next typed word: Option for an
        /// option's name, Cancel for an empty line or the end of input; any other word is
        /// reported invalid and the prompt is repeated.
        /// </summary>
        public GetResult Get()
        {
            _option = null;
            var prompt = _options.Count > 0
                ? $"{_prompt} ( {string.Join("  ", _options.Select(o => o.LocalName))} ): "
                : $"{_prompt}: ";
            while (true)
            {
                RhinoApp.Write(prompt);
                var word = RhinoApp.ReadCommandLineWord();
                if (string.IsNullOrEmpty(word))
                {
                    return GetResult.Cancel;
                }

                _option = _options.FirstOrDefault(o => string.Equals(o.LocalName, word, StringComparison.OrdinalIgnoreCase));
                if (_option != null)
                {
                    return GetResult.Option;
                }
                RhinoApp.WriteLine($"Invalid option: {word}");
            }
        }

        public CommandLineOption Option()
        {
            return _option;
        }
    }
}
