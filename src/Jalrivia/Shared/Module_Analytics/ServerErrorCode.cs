namespace Jalrivia.Shared.Module_Analytics
{
    /// <summary>
    /// The HTTP status codes the analytics server answers a batch with; parsed from the code's digits.
    /// </summary>
    public enum ServerErrorCode
    {
        BadRequest = 400,
        UnprocessableEntity = 422,
        InternalServerError = 500,
        BadGateway = 502,
        GatewayTimeout = 504
    }
}
