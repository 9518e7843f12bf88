/// <summary>
/// Identifiers for four dialogues, numbered in declaration order from zero.
/// </summary>
public enum DialoguerDialogues { Generic, OldSchoolRPG, PriritixTest, Test }
