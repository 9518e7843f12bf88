/*
 * Drives a pop-up that sets up a bot before it is added, with a free-for-all layout or a team
 * layout chosen by FFA. Pressing a link cycles the difficulty from 0 to 3 or, in team mode, the
 * team from 0 to 2. The add link passes these values to ffaSelect or teamSelect and closes the
 * pop-up. A row of skulls shows the difficulty: skulls up to the chosen index lose their decal and
 * later ones get skullDecal, and the row takes the highlight colour while its link is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu2DAddBot : Menu2D
{
    /// <summary>
    /// In FFA, link 0 changes the difficulty and link 1 adds the bot; otherwise link 0 is the team,
    /// link 1 the difficulty and link 2 adds the bot.
    /// </summary>
    public bool FFA;
    /// <summary>
    /// Index of the last skull drawn without a decal; for example, 1 leaves skulls 0 and 1 bare and
    /// decals skulls 2 and 3.
    /// </summary>
    private int difficulty;

    public Menu3DTeamSelect teamSelect;
    public Menu3DFFASelect ffaSelect;

    public List<GameObject> difficultySkulls = new List<GameObject>();
    private float skullAlpha = 0.15f;
    /// <summary>
    /// Guards SetSkullMaterial so the skull materials are cloned only once.
    /// </summary>
    private bool skullMaterialSet = false;
    /// <summary>
    /// UpdateOptions reads this to choose which child of skull 3 to toggle: child 1 when
    /// highlighted, child 2 when not.
    /// </summary>
    private bool skullsActive = false;

    public Texture2D skullDecal; // '_DecalTex'

    /// <summary>
    /// Starts at 1 and is used as an index into PlayerPublic teamColors for the label on link 0.
    /// </summary>
    private int team = 1;

    public override void InstantiateMenu()
    {
        base.InstantiateMenu();

        if (!FFA)
        {
            // Every link except the last two gets a copy of itself as a child, anchored lower
            // right and moved 27.3 units right, to serve as a value label.
            for (int i = 0; i < menuLinks.Count - 2; i++)
            {
                GameObject optionsNumber = Instantiate(menuLinks[i], menuLinks[i].transform.position, menuLinks[i].transform.rotation) as GameObject;
                optionsNumber.transform.parent = menuLinks[i].transform;
                optionsNumber.GetComponent<tk2dTextMesh>().anchor = TextAnchor.LowerRight;
                optionsNumber.transform.localPosition = optionsNumber.transform.localPosition + new Vector3(27.3f, 0, 0);
            }
            // The skulls start in the normal colour in team mode and highlighted in FFA.
            SetSkulls(false);
        }
        else
        {
            SetSkulls(true);
        }
        UpdateOptions();
    }

    public override void SetMenuButtons()
    {
        base.SetMenuButtons();
        // Only the first and last of the six button slots get labels.
        MenuManager.menuManager.SetMenuButtonsList(new List<string>() { "Back", string.Empty, string.Empty, string.Empty, string.Empty, "Select" });
        MenuManager.menuManager.UpdateMenuButtons();
    }

    public void UpdateOptions()
    {
        //update skill highlight 
        for (int i = 0; i < difficultySkulls.Count; i++)
        {
            // The colour is read before the decals change and written back below, so the colour
            // SetSkulls chose survives the update.
            Color color = difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.color;
            if (i <= difficulty)
            {
                difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", null);
                difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", null);

                //special case for the 4th jewl skull
                if (i == 3)
                {
                    // When difficulty reaches 3, the child of skull 3 that matches the current
                    // highlight state is switched on.
                    difficultySkulls[i].transform.GetChild(skullsActive ? 1 : 2).gameObject.SetActive(true);
                }
            }
            else
            {
                difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", skullDecal);
                difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", skullDecal);

                //special case for the 4th jewl skull
                if (i == 3)
                {
                    difficultySkulls[i].transform.GetChild(skullsActive ? 1 : 2).gameObject.SetActive(false);
                }
            }
            difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.color = color;
            difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material.color = color;
        }

        //update team name
        if (!FFA)
        {
            // Shows the localized name of the selected team's colour.
            menuLinks[0].transform.GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.GetTransactionWord(PlayerPublic.playerPublic.teamColors[team]);
            menuLinks[0].transform.GetChild(0).GetComponent<tk2dTextMesh>().Commit();
        }
        //this stuff gets done a lot of times, but as long as it doesnt cause big performance hits its ok to be a bit redundant
    }

    void SetSkullMaterial()
    {
        if (skullMaterialSet) { return; }
        //clone the material for all entrys (so we can change colors individually and dont influcence each other)
        for (int i = 0; i < difficultySkulls.Count; i++)
        {
            // The skull and its inner child get one shared clone, so recolouring one skull leaves
            // the others untouched.
            Material clonedMaterial = new Material(difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material);
            difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material = clonedMaterial;
            difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material = clonedMaterial;
        }
        skullMaterialSet = true;
    }

    public override void SetActiveLink(GameObject link, bool active, bool snap)
    {
        base.SetActiveLink(link, active, snap);
        //set color to active or not

        if (link.transform.childCount > 0)
        {
            if (active)
            {
                link.transform.GetChild(0).GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.highlight2D;
                link.transform.GetChild(0).GetComponent<tk2dTextMesh>().Commit();
            }
            else
            {
                link.transform.GetChild(0).GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.normal2D;
                link.transform.GetChild(0).GetComponent<tk2dTextMesh>().Commit();
            }
        }

        // This runs on every activation but only clones once. It has to come before SetSkulls
        // recolours anything.
        SetSkullMaterial();

        //skulls get colored
        int id = menuLinks.IndexOf(link);

        // The skulls follow the difficulty link, which is index 0 in FFA and index 1 in team mode.
        if (id == (FFA ? 0 : 1))
        {
            SetSkulls(active);
        }
    }

    private void SetSkulls(bool set)
    {
        skullsActive = set;

        for (int i = 0; i < difficultySkulls.Count; i++)
        {
            // Every skull gets the same colour: highlight while the difficulty link is active,
            // normal otherwise.
            Color color = set ? MenuManager.menuManager.highlight2D : MenuManager.menuManager.normal2D;
            difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.color = color;
            difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material.color = color;

            //set the decal aswell according on difficulty
            if (i <= difficulty)
            {
                difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", null);
                difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", null);

            }
            else
            {
                difficultySkulls[i].transform.GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", skullDecal);
                difficultySkulls[i].transform.GetChild(0).GetChild(0).GetComponent<Renderer>().material.SetTexture("_DecalTex", skullDecal);
            }
        }

        //special case for the 4th jewl skull
        if (difficulty == 3)
        {
            // At difficulty 3, skull 3 shows child 1 when highlighted and child 2 otherwise. At
            // lower difficulties both are hidden. This indexes difficultySkulls[3] directly, so
            // the list needs at least four entries.
            if (set)
            {
                difficultySkulls[3].transform.GetChild(1).gameObject.SetActive(true);
                difficultySkulls[3].transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                difficultySkulls[3].transform.GetChild(1).gameObject.SetActive(false);
                difficultySkulls[3].transform.GetChild(2).gameObject.SetActive(true);
            }   
        }
        else
        {
            difficultySkulls[3].transform.GetChild(1).gameObject.SetActive(false);
            difficultySkulls[3].transform.GetChild(2).gameObject.SetActive(false);
        }
    }

    public override void PressBack(int controller)
    {
        if (controller == 0)
        {
            // Only controller 0 can close the pop-up; input from other controllers is ignored.
            MenuManager.menuManager.SetPopUpMenu(this, false);
        }
    }

    public override void PressLink(int controller)
    {
        if (controller == 0)
        {
            // The index of the active link picks the action, and its meaning depends on FFA.
            int id = menuLinks.IndexOf(activeLink);
            if (FFA)
            {
                if (id == 0)
                {
                    ChangeDifficulty(1);
                    MenuManager.menuManager.s_Slider.PlaySound();
                }
                else if (id == 1)
                {
                    //add bot
                    MenuManager.menuManager.s_Confirm2.PlaySound();
                    // The bot is handed off before the pop-up closes, using the difficulty
                    // currently selected.
                    ffaSelect.StartAddingBot(difficulty);
                    MenuManager.menuManager.SetPopUpMenu(this, false);
                }
            }
            else
            {
                if (id == 0)
                {
                    //change team
                    ChangeTeam(1);
                    MenuManager.menuManager.s_Slider.PlaySound();
                }
                else if (id == 1)
                {
                    //change difficulty
                    ChangeDifficulty(1);
                    MenuManager.menuManager.s_Slider.PlaySound();
                }
                else if (id == 2)
                {
                    //add bot
                    MenuManager.menuManager.s_Confirm2.PlaySound();
                    // The selected team and difficulty go to the team select menu.
                    teamSelect.StartAddingBot(team, difficulty);
                    MenuManager.menuManager.SetPopUpMenu(this, false);
                }
            }
            // The labels and skulls are refreshed after every press by controller 0, including the
            // press that closes the pop-up.
            UpdateOptions();
        }
    }

    private void ChangeTeam(int dir)
    {
        //4 teams can be setup, but currently we are only using 3 on maps
        team += dir;
        // Wraps the team around; for example, team 2 plus 1 gives 3, which becomes 0, so presses
        // cycle 1, 2, 0, 1.
        if (team > 2)
        {
            team = 0;
        }
        else if (team < 0)
        {
            team = 2;
        }
    }

    private void ChangeDifficulty(int dir)
    {
        difficulty += dir;
        // Wraps the difficulty around; for example, 3 plus 1 gives 4, which becomes 0, so presses
        // cycle 0, 1, 2, 3, 0.
        if (difficulty > 3)
        {
            difficulty = 0;
        }
        else if (difficulty < 0)
        {
            difficulty = 3;
        }
    }
}
