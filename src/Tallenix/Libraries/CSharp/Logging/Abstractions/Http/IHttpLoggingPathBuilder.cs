/*
 * Builds a path string from a given file name.
 */
namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    internal interface IHttpLoggingPathBuilder
    {
        string Build(string fileName);
    }
}
