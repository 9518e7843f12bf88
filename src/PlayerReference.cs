/*
 * Holds a PlayerMove reference set on the component, with no behaviour.
 */
using UnityEngine;

public class PlayerReference : MonoBehaviour
{
    public PlayerMove playermove;    
}
