namespace Apex.Common
{
    /// <summary>
    /// Defines an interface for an object that is able to provide attributes.
    /// </summary>
    public interface IHaveAttributes
    {
        /// <summary>
        /// Gets the <see cref="AttributeMask"/> that represent this object.
        /// </summary>
        AttributeMask attributes { get; }
    }
}
