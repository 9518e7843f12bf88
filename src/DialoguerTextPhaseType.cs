/// <summary>
/// Marks a dialogue text phase as either plain Text or BranchedText.
/// </summary>
public enum DialoguerTextPhaseType { Text, BranchedText }
