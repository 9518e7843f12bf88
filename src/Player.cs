/// <summary>
/// Kinds of special players the challenges spawn. An archetype's value is the player slot it
/// spawns into: slots above 6 hold the special players, who are not scored.
/// </summary>
public class Player {
	public enum CharacterArchetype { ZANY = 7 }
}
