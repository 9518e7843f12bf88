/*
 * Holds inspector references to hell scene objects such as background, cages, scoreboard parts,
 * rocks, chain and overworld sky.
 */
using UnityEngine;

public class Level_HellPublic : MonoBehaviour
{
    public GameObject hellBgOrg;
    public GameObject cages;
    public GameObject scoreboardWood;
    public GameObject scoreboard;
    public GameObject rock01;
    public GameObject rock02;
    public GameObject rock03;
    public GameObject rock04;
    public GameObject rock05;
    public GameObject chain;

    public GameObject overworldSky;
}
