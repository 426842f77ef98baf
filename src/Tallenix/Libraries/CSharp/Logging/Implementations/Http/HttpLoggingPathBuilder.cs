using System.Text;
using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

/// <summary>
/// A service for preparing path
/// </summary>
internal class HttpLoggingPathBuilder : IHttpLoggingPathBuilder
{
    /// <summary>
    /// Three nested folders, each named from two characters of the file name.
    /// </summary>
    private const int _levels          = 3;
    private const int _subdirectoryLength = 2; 
    
    /// <summary>
    /// Build path from file name
    /// </summary>
    /// <param name="fileName">The name of file</param>
    /// <returns>A directory path</returns>
    /// <exception cref="ArgumentNullException">The file name is null or empty</exception>
    public string Build(string fileName)
    {
        if (string.IsNullOrWhiteSpace(fileName))
        {
            // Whitespace-only names are rejected along with null and empty ones.
            throw new ArgumentNullException(nameof(fileName), "This argument can't be null or empty.");
        }
        
        StringBuilder path = new StringBuilder();
        
        for (int level = 0; level < _levels; level++)
        {
            // Characters are taken in order from the start of the name. For "abcdef12.log" the
            // path is "ab/cd/ef/". For a name shorter than six characters the later segments come
            // out short or empty, as in "ab/c//".
            char[] subdirectory = fileName.Skip(level * _subdirectoryLength).Take(_subdirectoryLength).ToArray();
            path.Append(subdirectory);
            path.Append("/");
        }

        return path.ToString();
    }
}
