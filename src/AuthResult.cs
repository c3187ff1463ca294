/*
 * Result codes for an authentication attempt, with fixed integer values.
 */
namespace cz.belletix.isor.Frame
{
    public enum AuthResult { Ok = 0, UserNotFound = 1, AuthTypeDenied = 2, Failed = 3 };
}
