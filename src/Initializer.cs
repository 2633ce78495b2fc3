using POPsAPI.Common;

namespace POPsAPI
{
    /// <summary>
    /// Holds the one connection to the management server that the library shares.
    /// </summary>
    public static class Initializer
    {
        public static POPsManagmentServer PopsManagementServer { get; } = new POPsManagmentServer();
    }
}
