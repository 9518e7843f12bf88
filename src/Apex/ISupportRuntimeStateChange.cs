namespace Apex
{
    /// <summary>
    /// This interface represents the requirements to fully participate when certain
    /// state changes an entity have causes further state changes throughout the 
    /// simulation.
    /// 
    /// This usually relates to the AttributeMask changing and requires re-evaluation.
    /// </summary>
    public interface ISupportRuntimeStateChange
    {
        /// <summary>
        /// Inform all listeners about that an entity has changes regarding its attributes.
        /// </summary>
        void ReevaluateState();
    }
}
