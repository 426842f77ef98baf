/*
 * Supplies a logging operation through a single method call.
 */
namespace Tallenix.Libraries.CSharp.Logging.Abstractions.Http
{
    internal interface IHttpLoggingOperationsService
    {
        IHttpLoggingOperation LogOperation();
    }
}
