/*
 * Declares a logging callback that takes a message and any number of arguments.
 */
namespace Tallenix.Libraries.CSharp.Logging.Tools.Delegates
{
    public delegate void Logger(string message, params object[] args);
}
