namespace Apex.Common
{
    /// <summary>
    /// The default different types of entities that the <see cref="AttributeMask"/> supports.
    /// </summary>
    [EntityAttributesEnum()]
    public enum DefaultEntityAttributesEnum
    {
        /// <summary>
        /// Zero is the default of any enum field, so unset values read as None.
        /// </summary>
        None = 0
    }
}
