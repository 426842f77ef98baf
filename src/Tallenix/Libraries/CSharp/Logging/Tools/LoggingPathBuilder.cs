using System.Linq;
using System.Text;

namespace Tallenix.Libraries.CSharp.Logging.Tools;

internal class LoggingPathBuilder
{
    private const int _levels = 3;
    private const int _subdirectoryLength = 2;

    /// <summary>
    /// Splits the first six characters into three two-character directories, e.g. "abcdef.log"
    /// gives "ab/cd/ef/". Names shorter than six characters yield empty segments such as "ab//".
    /// </summary>
    public static string Build(string fileName)
    {
        // Null, empty and whitespace-only names are all rejected with the same exception.
        if (string.IsNullOrWhiteSpace(fileName))
        {
            throw new ArgumentNullException(nameof(fileName), "This argument can't be null or empty");
        }

        var stringBuilder = new StringBuilder();

        for (int i = 0; i < _levels; i++)
        {
            var subdirectory = fileName
                .Skip(i * _subdirectoryLength)
                .Take(_subdirectoryLength)
                .ToArray();

            stringBuilder.Append(subdirectory);
            stringBuilder.Append('/');
        }

        return stringBuilder.ToString();
    }
}
