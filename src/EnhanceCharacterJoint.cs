/*
 * Empty component whose only effect is making Unity require a CharacterJoint on the same object.
 */
using UnityEngine;

[RequireComponent(typeof (CharacterJoint))]
public class EnhanceCharacterJoint : MonoBehaviour
{
	
}
