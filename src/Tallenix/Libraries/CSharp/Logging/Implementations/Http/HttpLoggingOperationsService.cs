using Tallenix.Libraries.CSharp.Logging.Abstractions.Http;

namespace Tallenix.Libraries.CSharp.Logging.Implementations.Http;

/// <summary>
/// A service for preparing logging operations
/// </summary>
internal class HttpLoggingOperationsService : IHttpLoggingOperationsService
{
    /// <summary>
    /// The handler collection is passed unchanged to each operation it creates.
    /// </summary>
    private readonly IEnumerable<IHttpLoggingHandler> _handlers;
    private readonly IHttpLoggingContextFactory       _factory;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="handlers">Logging handlers</param>
    /// <param name="factory">Logging context factory</param>
    public HttpLoggingOperationsService(IEnumerable<IHttpLoggingHandler> handlers, IHttpLoggingContextFactory factory)
    {
        _handlers    = handlers;
        _factory     = factory;
    }
    
    /// <summary>
    /// Log operation
    /// </summary>
    public IHttpLoggingOperation LogOperation()
    {
        // A new operation is created on every call. It holds per-request state and must be
        // disposed to trigger saving.
        return new HttpLoggingOperation(_handlers, _factory);
    }
}
