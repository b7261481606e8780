namespace Telerik.Security.Permissions
{
    /// <summary>
    /// A secured service shown by name in ServicesPermissionSet.
    /// </summary>
    public interface IServiceName
    {
        string ServiceName { get; }
    }
}
