namespace BRIRATOR.QualiLook.Application.Users
{
    /// <summary>
    /// How users sign in: with their Windows account from Active Directory, or with an account the
    /// application keeps itself.
    /// </summary>
    public enum AuthenticationType
    {
        ActiveDirectory,
        Embedded
    }
}
