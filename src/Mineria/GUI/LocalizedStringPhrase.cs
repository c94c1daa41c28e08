using System.Text.RegularExpressions;

namespace Mineria.GUI
{
    /// <summary>
    /// A phrase of the game data, written with Java's format specifiers.
    /// </summary>
    public sealed class LocalizedStringPhrase
    {
        static readonly Regex JavaSpecifier = new Regex(@"%(?:(\d+)\$)?[sdf]");

        /// <summary>
        /// Turns "%s", "%d" and "%2$s" into "{0}", "{1}" and "{1}": plain specifiers count up in order,
        /// numbered ones (1-based) keep their place.
        /// </summary>
        public static string JavaFormatToCSharp(string format)
        {
            if (format == null)
                return null;
            int next = 0;
            return JavaSpecifier.Replace(format.Replace("{", "{{").Replace("}", "}}"), m =>
                "{" + (m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : next++) + "}");
        }
    }
}
