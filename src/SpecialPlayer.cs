/*
 * Component holding a per-player colour that defaults to white.
 */
using UnityEngine;

public class SpecialPlayer : MonoBehaviour 
{
	public Color specialColor = Color.white;
}
