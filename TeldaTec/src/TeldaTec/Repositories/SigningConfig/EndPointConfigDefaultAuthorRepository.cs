namespace TeldaTec.Repositories.SigningConfig
{
    /// <summary>
    /// Registered by the engine's container; nothing resolves it.
    /// </summary>
    class EndPointConfigDefaultAuthorRepository
    {
    }
}
