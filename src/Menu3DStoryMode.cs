/// <summary>
/// Runs the story-mode menu, which offers two mode boxes: link 0 is co-op and link 1 is
/// single-player. It also lets a second controller join or leave before the player continues.
/// InstantiateMenu clones a second small controller icon and a second big controller icon, fades
/// every mode box and fans out the links. ActivateMenu then restores the joined partner from
/// saveSlot.joinedPlayer. Highlighting a link goes through SetActiveLink, SetModeBox and
/// SetCharactersPosition, which set the shared coop flag and move the small icons beside the chosen
/// box. Controller 0 is the host and the only one that moves with ChangeActiveLink; other
/// controllers join through PressLink and leave through PressBack. While coopPopup is shown, link
/// changes are ignored.
/// </summary>
public class Menu3DStoryMode : Menu3D {
    public Menu2DChapterSelect chapterSelect;
    public Menu2DSelectDifficulty difficultySelect;
    public Menu3DSaveSlot saveSlot;
    /// <summary>
    /// Scale of modeBoxes[0], captured once in InstantiateMenu. Every box is reset to this value or
    /// enlarged to 1.1 times it, so all boxes are expected to share the first box's scale.
    /// </summary>
    private UnityEngine.Vector3 orgBoxScale;
    public UnityEngine.Color notSelectedColor;
    public UnityEngine.GameObject ffa01;
    public UnityEngine.GameObject ffa02;
    public UnityEngine.GameObject team01;
    /// <summary>
    /// Time.time of the last SetCharactersPosition call. The icon pop tween runs only when time has
    /// moved past this value, so several relayouts in the same frame start just one tween.
    /// </summary>
    public float lastTween;
    public UnityEngine.GameObject singleplayerLocked;
    public UnityEngine.GameObject coopPopup;
    public UnityEngine.GameObject controllerJoin;
    public UnityEngine.Transform joinTransform;
    /// <summary>
    /// Screen-space rectangle around joinTransform, rebuilt by CalculateMouseRect. UpdateMouse
    /// reports button index 3 when the cursor is inside it.
    /// </summary>
    private UnityEngine.Rect joinRect;

    public System.Collections.Generic.List<UnityEngine.GameObject> modeBoxes = new System.Collections.Generic.List<UnityEngine.GameObject>();
    /// <summary>
    /// Small controller icons. Index 0 is assigned in the scene and InstantiateMenu adds index 1,
    /// which shows the partner's colour.
    /// </summary>
    public System.Collections.Generic.List<UnityEngine.GameObject> controllers = new System.Collections.Generic.List<UnityEngine.GameObject>();
    /// <summary>
    /// Large controller icons. Index 0 is the host; index 1 stands for whichever non-zero
    /// controller joins.
    /// </summary>
    public System.Collections.Generic.List<UnityEngine.GameObject> bigControllers = new System.Collections.Generic.List<UnityEngine.GameObject>();
    /// <summary>
    /// True while the co-op layout is shown. PlayerJoin and PlayerUnjoin recolour small icon 1 only
    /// in that layout, because the single-player layout gives it a fixed colour.
    /// </summary>
    private bool coop = true;
    public Menu3DStoryMode() {
    }
    public override void InstantiateMenu() {
        {
            UnityEngine.GameObject instantiatedObject;
            // The loop starts at 1 and stops before 2, so exactly one copy of controllers[0] is
            // added, giving two small icons.
            int i = 1;
            for (;
                    i < 2;
                    i++
                        )
            {
                instantiatedObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(controllers[0], UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
                controllers.Add(instantiatedObject);
                instantiatedObject.transform.parent = this.transform;
            }
        }
        {
            int i = 0;
            for (;
                    i < this.controllers.Count;
                    i++
                    )
            {
                this.controllers[i].transform.localScale = new UnityEngine.Vector3(0.5f, 0.5f, 0.5f);
                // Icon i takes controllerColors[i], so controllerColors needs at least as many
                // entries as there are icons.
                this.controllers[i].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[i];
                this.controllers[i].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[i];
            }
        }
        {
            int i = 0;
            for (;
                    i < 2;
                    i++
                    )
            {
                // Index 0 is the scene object. Index 1 is cloned at the same world pose and then
                // shifted.
                if (i != 0) {
                    UnityEngine.GameObject bigController;
                    bigController = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(this.bigControllers[0], this.bigControllers[0].transform.position, this.bigControllers[0].transform.rotation);
                    bigController.transform.parent = this.transform;
                    this.bigControllers.Add(bigController);
                }
                this.bigControllers[i].name = "Controller" + i;
                // Example: icon 0 keeps its place and icon 1 moves 5.5 units right along local x.
                this.bigControllers[i].transform.localPosition += new UnityEngine.Vector3(5.5f * i, 0, 0);
                this.bigControllers[i].GetComponent<tk2dSprite>().color = this.notSelectedColor;
            }
        }
        // Must be captured before SetModeBox or SetActiveLink scales any box, or the enlarged size
        // would become the baseline.
        this.orgBoxScale = this.modeBoxes[0].transform.localScale;
        {
            int i = 0;
            for (;
                    i < this.modeBoxes.Count;
                    i++
                    )
            {
                // All boxes start faded. Each call also relayouts the characters, so the layout
                // left afterwards matches the last box index: box 1 of two gives the single-player
                // layout.
                this.SetModeBox(i, false);
            }
        }
        // menuLinks is read right after this call, so the links must exist once the base setup
        // returns.
        base.InstantiateMenu();
        {
            int i = 0;
            for (;
                    i < this.menuLinks.Count;
                    i++
                    )
            {
                // Fans the links apart. Link 0 gets a y angle of -11.5 and a z angle of -2; link 1
                // gets 11.5 and 2.
                this.menuLinks[i].transform.localEulerAngles = new UnityEngine.Vector3(0, -11.5f + 23 * i, -2 + 4 * i);
            }
        }
        if (MenuManager.menuManager.allowMouseControl) {
            this.CalculateMouseRect();
        }
        // The host is always shown as joined. Snap suppresses the join sound, and controller 0
        // never writes saveSlot.joinedPlayer.
        this.PlayerJoin(0, true);
    }

    public override void CalculateMouseRect() {
        base.CalculateMouseRect();
        this.joinRect = new UnityEngine.Rect();
        // Width and height scale joinTransform's local scale by the two MenuManager mouse factors.
        this.joinRect.width = this.joinTransform.localScale.x * MenuManager.mouseScale * MenuManager.mouseRatio;
        this.joinRect.height = this.joinTransform.localScale.y * MenuManager.mouseScale * MenuManager.mouseRatio;
        UnityEngine.Vector3 screenPoint;
        screenPoint = MenuManager.menuManager.foregroundCamera.WorldToScreenPoint(this.joinTransform.position);
        // WorldToScreenPoint gives the centre, so half the size is subtracted to get the
        // rectangle's corner.
        this.joinRect.x = screenPoint.x - this.joinRect.width / 2f;
        this.joinRect.y = screenPoint.y - this.joinRect.height / 2f;
    }
    public override void ActivateMenu() {
        base.ActivateMenu();
        // Six button labels: Back first, Continue last and four blanks between them.
        MenuManager.menuManager.SetMenuButtonsList(new System.Collections.Generic.List<string>{ "Back",string.Empty, string.Empty, string.Empty, string.Empty, "Continue"});
        MenuManager.menuManager.UpdateMenuButtons(false);
        int linkIndex;
        linkIndex = this.menuLinks.IndexOf(this.activeLink);
        // The confirm button dims only when the co-op link is highlighted and no partner has
        // joined. PlayerJoin, PlayerUnjoin, SetActiveLink and MouseChangeActiveLink repeat the
        // same check.
        if (linkIndex == 0 && this.saveSlot.joinedPlayer == -1) {
            MenuManager.menuManager.SetXAlpha(false);
        } else {
            MenuManager.menuManager.SetXAlpha(true);
        }
        this.coopPopup.transform.GetChild(0).GetChild(0).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_addAnotherPlayer;
        this.coopPopup.transform.GetChild(0).GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_OK;
        // The join prompt stays hidden until the co-op link is pressed without a partner.
        this.controllerJoin.SetActive(false);
        this.controllerJoin.transform.GetChild(1).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_Join;
        this.controllerJoin.transform.GetChild(2).GetComponent<tk2dTextMesh>().text = LanguageManager.languageManager.l.m_s_Join;
        // Copies the sprite name from child 3 of buttonSprites[5], so the prompt shows the same
        // button glyph as the menu bar.
        this.controllerJoin.transform.GetChild(3).GetComponent<tk2dSprite>().SetSprite(MenuManager.menuManager.buttonSprites[5].transform.GetChild(3).GetComponent<tk2dSprite>().CurrentSprite.name);
        this.ffa01.GetComponent<StoryAnimator>().TeamAnimation(8, 1, false);
        this.ffa02.GetComponent<StoryAnimator>().TeamAnimation(8, 2, false);
        this.ffa02.transform.localPosition = new UnityEngine.Vector3(-0.64f, 0.62f, 1.43f);
        this.team01.GetComponent<StoryAnimator>().TeamAnimation(1, 1, false);
        // The layout follows the highlighted link: link 1 gives the single-player arrangement.
        this.SetCharactersPosition(linkIndex == 1);
        // A saved partner is rejoined with snap, so no sound plays. Otherwise PlayerUnjoin(-1)
        // resets joinedPlayer to -1 and shrinks big icon 1 to 0.7.
        if (this.saveSlot.joinedPlayer != -1) {
            this.PlayerJoin(this.saveSlot.joinedPlayer, true);
        } else {
            this.PlayerUnjoin(this.saveSlot.joinedPlayer);
        }
    }

    public override UnityEngine.GameObject CreateMenuLink(MenuObj.MenuLink menuLink, UnityEngine.Color color) {
        UnityEngine.GameObject link;
        int i;
        // Every link starts at menuLinksAnchor. The links are told apart only by the rotations set
        // in InstantiateMenu.
        link = GameManager.gameManager.text3DManager.SpawnText3D(LanguageManager.languageManager.GetMenuName(menuLink.name), color, UnityEngine.Vector3.zero, 0f, 0.6f, Text3DManager.Text3DAlign.Center, false, 12);
        link.AddComponent<Menu3DPop>();
        link.transform.parent = this.transform;
        link.transform.localPosition = this.menuLinksAnchor.localPosition;
        {
            i = 0;
        }
        for (;
               i < link.transform.childCount; i++
        ) {
            // Each text child keeps the normal x/y scale, but its z scale is forced to 450.
            link.transform.GetChild(i).localScale = new UnityEngine.Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450f);
        }
        // The position in menuLinks is the link index tested elsewhere: 0 for co-op, 1 for
        // single-player.
        this.menuLinks.Add(link);
        link.SetActive(true);
        return link;
    }
    private void PlayerJoin(int controller, bool snap) {
        // Controller 0 is the host and is never stored. Any other controller becomes the partner
        // and hides the join prompt.
        if (controller != 0) {
            this.saveSlot.joinedPlayer = controller;
            this.controllerJoin.SetActive(false);
        }
        if (!snap) {
            MenuManager.menuManager.s_PlayerJoin.PlaySound(0, false);
        }
        int colorIndex;
        // colorIndex keeps the original number, while controllers 2 and above share big icon 1.
        // Example: controller 3 tints bigControllers[1] with controllerColors[3].
        colorIndex = controller;
        if (controller >= 2) {
            controller = 1;
        }
        LeanTween.cancel(this.bigControllers[controller]);
        LeanTween.scale(this.bigControllers[controller], UnityEngine.Vector3.one, 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
        this.bigControllers[controller].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[colorIndex];
        if (this.coop &&
        controller != 0) {
            // Recolours small icon 1 from joinedPlayer only when a partner joined and the co-op
            // layout is shown.
            this.controllers[1].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[this.saveSlot.joinedPlayer];
            this.controllers[1].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[this.saveSlot.joinedPlayer];
        }
        int linkIndex;
        linkIndex = this.menuLinks.IndexOf(this.activeLink);
        if (linkIndex == 0 && this.saveSlot.joinedPlayer == -1) {
            MenuManager.menuManager.SetXAlpha(false);
        } else {
            MenuManager.menuManager.SetXAlpha(true);
        }
    }
    private void PlayerUnjoin(int controller) {
        // Always targets big icon 1, so the host's icon never shrinks.
        LeanTween.cancel(this.bigControllers[1]);
        LeanTween.scale(this.bigControllers[1], new UnityEngine.Vector3(0.7f, 0.7f, 0.7f), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
        // Controller 0 leaves joinedPlayer alone; any other value clears it to -1.
        if (controller != 0) {
            this.saveSlot.joinedPlayer = -1;
        }
        this.bigControllers[1].GetComponent<tk2dSprite>().color = this.notSelectedColor;
        if (this.coop) {
            this.controllers[1].GetComponent<tk2dSprite>().color = this.notSelectedColor;
            this.controllers[1].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = this.notSelectedColor;
        }
        int linkIndex;
        linkIndex = this.menuLinks.IndexOf(this.activeLink);
        if (linkIndex == 0 && this.saveSlot.joinedPlayer == -1) {
            MenuManager.menuManager.SetXAlpha(false);
        } else {
            MenuManager.menuManager.SetXAlpha(true);
        }
    }
    public override void SetActiveLink(UnityEngine.GameObject link, bool active, bool snap) {
        base.SetActiveLink(link, active, snap);
        int index;
        index = this.menuLinks.IndexOf(link);
        if (index == 0 && this.saveSlot.joinedPlayer == -1) {
            MenuManager.menuManager.SetXAlpha(false);
        } else {
            MenuManager.menuManager.SetXAlpha(true);
        }
        // The box index equals the link index, so modeBoxes needs an entry for every link.
        this.SetModeBox(index, active);
        // Cancels any running tween first so it cannot override the snap or the new tween.
        // Example: an orgBoxScale of 1 grows to 1.1 when active.
        LeanTween.cancel(this.modeBoxes[index]);
        if (snap) {
            this.modeBoxes[index].transform.localScale = active ? this.orgBoxScale * 1.1f : this.orgBoxScale;
        } else {
            LeanTween.scale(this.modeBoxes[index], active ? this.orgBoxScale * 1.1f : this.orgBoxScale, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
        }
    }
    private void SetModeBox(int box, bool active) {
        PlayerVisuals[] visuals;
        visuals = this.modeBoxes[box].GetComponentsInChildren<PlayerVisuals>();
        {
            int i;
            for (i = 0;
                 i < visuals.Length;
                 i++) {
                // An active box clears the decal with an empty name; an inactive one applies
                // "menuFadeOut".
                visuals[i].SetDecal(active ? string.Empty : "menuFadeOut", 1f, -1f, true, 0f);
            }
        }
        // _DecalAmount is 0 when active and 1 when faded, set on the materials of the first two
        // children.
        this.modeBoxes[box].transform.GetChild(0).GetComponent<UnityEngine.Renderer>().material.SetFloat("_DecalAmount", active ? 0 : 1);
        this.modeBoxes[box].transform.GetChild(1).GetComponent<UnityEngine.Renderer>().material.SetFloat("_DecalAmount", active ? 0 : 1);
        // Relayouts even when deactivating a box, so the last SetModeBox call decides the
        // character layout.
        this.SetCharactersPosition(box == 1);
    }
    public override void MouseChangeActiveLink(UnityEngine.Vector2 indexVector, int controller) {
        // The popup blocks mouse link changes. The X alpha check below uses the link that was
        // active before the base change.
        if (this.coopPopup.activeInHierarchy) {
            return;
        }
        int linkIndex;
        linkIndex = this.menuLinks.IndexOf(this.activeLink);
        if (linkIndex == 0 && this.saveSlot.joinedPlayer == -1) {
            MenuManager.menuManager.SetXAlpha(false);
        } else {
            MenuManager.menuManager.SetXAlpha(true);
        }
        base.MouseChangeActiveLink(indexVector, controller);
    }
    public override int UpdateMouse(UnityEngine.Vector3 mouseInput) {
        if (this.coopPopup.activeInHierarchy) {
            // While the popup is open, a cursor within about 55 pixels of screen centre (squared
            // distance under 3000) reports button 1. Outside that circle, the join rectangle is
            // still tested.
            if ((mouseInput - new UnityEngine.Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f)).sqrMagnitude < 3000) {
                return 1;
            }
        }
        if (this.joinRect.Contains(mouseInput)) {
            return 3;
        }
        return base.UpdateMouse(mouseInput);
    }
    public override void PressLinkMouse(int controller, int buttonIndex = -1) {
        if (buttonIndex == 3) {
            // Maps the keyboard to a controller index. Example: keyboardController 2 gives
            // controller 1, which joins; a result of 0 is the host and does nothing.
            controller = Options.currentOptions.keyboardController - 1;
            if (controller != 0) {
                this.PressLink(controller);
            }
        } else {
            base.PressLinkMouse(controller, buttonIndex);
        }
    }
    public override void PressBackMouse(int controller) {
        // The passed controller is replaced. Only the keyboard's controller can unjoin, and only
        // if it is the current partner.
        controller = Options.currentOptions.keyboardController - 1;
        if (controller != 0 && this.saveSlot.joinedPlayer == controller) {
            this.PressBack(controller);
        }
    }
    private void SetCharactersPosition(bool FFA) {
        // Co-op layout: both ffa characters are active and jolly, and team01 is idle.
        if (!FFA) {
            this.coop = true;
            this.ffa01.GetComponent<StoryAnimator>().MenuActive(true);
            this.ffa02.GetComponent<StoryAnimator>().MenuActive(true);
            this.ffa01.GetComponent<StoryAnimator>().MenuTrigger();
            this.ffa02.GetComponent<StoryAnimator>().MenuTrigger();
            this.ffa01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
            this.ffa02.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
            this.team01.GetComponent<StoryAnimator>().MenuActive(false);
            this.team01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Default);
            for (int i = 0;
                   i < 2; i++
            ) {
                // Stacks the icons beside box 0: x+11.3 and z-10, with y+7 for icon 0 and y+5 for
                // icon 1.
                this.controllers[i].transform.position = this.modeBoxes[0].transform.position + new UnityEngine.Vector3(11.3f, 7 - 2 * i, -10);
                this.controllers[i].transform.localScale = new UnityEngine.Vector3(0.3f, 0.3f, 0.3f);
                if (i == 1) {
                    // In co-op, icon 1 hides child 1 and turns grey, then takes the partner's
                    // colour if a partner has joined.
                    this.controllers[i].transform.GetChild(1).gameObject.SetActive(false);
                    this.controllers[i].GetComponent<tk2dSprite>().color = this.notSelectedColor;
                    this.controllers[i].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = this.notSelectedColor;
                    if (this.saveSlot.joinedPlayer != -1) {
                        this.controllers[i].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[this.saveSlot.joinedPlayer];
                        this.controllers[i].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[this.saveSlot.joinedPlayer];
                    }
                }
                // Skipped when Time.time has not moved past lastTween, so a same-frame relayout
                // does not restart the pop.
                if (UnityEngine.Time.time > this.lastTween) {
                    LeanTween.scale(this.controllers[i], new UnityEngine.Vector3(0.5f, 0.5f, 0.5f), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
                }
            }
            this.lastTween = UnityEngine.Time.time;
        } else {
            // Single-player layout: team01 is active, and icon 1 shows child 1 in the fixed
            // controllerColors[1] whether or not a partner joined.
            this.coop = false;
            this.ffa01.GetComponent<StoryAnimator>().MenuActive(false);
            this.ffa02.GetComponent<StoryAnimator>().MenuActive(false);
            this.ffa01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Default);
            this.ffa02.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Default);
            this.team01.GetComponent<StoryAnimator>().MenuActive(true);
            this.team01.GetComponent<StoryAnimator>().SetFacialExpression(BaseAnimator.FacialExpressions.Jolly);
            for (int i = 0;
                   i < 2; i++
            ) {
                this.controllers[i].transform.position = this.modeBoxes[1].transform.position + new UnityEngine.Vector3(11.3f, 7 - 2 * i, -10);
                this.controllers[i].transform.localScale = new UnityEngine.Vector3(0.3f, 0.3f, 0.3f);
                if (i == 1) {
                    this.controllers[i].transform.GetChild(1).gameObject.SetActive(true);
                    this.controllers[i].GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[i];
                    this.controllers[i].transform.GetChild(1).GetChild(0).GetComponent<tk2dSprite>().color = PlayerPublic.playerPublic.controllerColors[i];
                }
                if (UnityEngine.Time.time > this.lastTween) {
                    LeanTween.scale(this.controllers[i], new UnityEngine.Vector3(0.5f, 0.5f, 0.5f), 0.2f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeSpring);
                }
            }
            this.lastTween = UnityEngine.Time.time;
        }
    }
    public override void ChangeActiveLink(UnityEngine.Vector2 dirVector, int controller) {
        if (this.coopPopup.activeInHierarchy) {
            return;
        }
        // Only the host moves between links.
        if (controller == 0) {
            base.ChangeActiveLink(dirVector, controller);
        }
    }
    public override void PressLink(int controller) {
        if (controller == 0) {
            // Confirming while the popup is open just closes it; controllerJoin stays visible.
            if (this.coopPopup.activeInHierarchy) {
                MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
                this.coopPopup.SetActive(false);
                return;
            }
            int linkIndex;
            linkIndex = this.menuLinks.IndexOf(this.activeLink);
            if (linkIndex == 0) {
                // With a partner, this records coopIndex, marks chapterSelect and the current save
                // slot as co-op, and lets the base advance. Otherwise it opens the popup and pops
                // the join prompt from 0.1 to 0.4 scale.
                if (this.saveSlot.joinedPlayer > 0) {
                    GameManager.gameManager.coopIndex = this.saveSlot.joinedPlayer;
                    this.chapterSelect.startAsCoop = true;
                    MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop = true;
                    base.PressLink(controller);
                } else {
                    MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
                    this.coopPopup.SetActive(true);
                    this.controllerJoin.SetActive(true);
                    this.controllerJoin.transform.localScale = UnityEngine.Vector3.one * 0.1f;
                    LeanTween.cancel(this.controllerJoin);
                    LeanTween.scale(this.controllerJoin, UnityEngine.Vector3.one * 0.4f, 0.1f).setEase(LeanTweenType.easeSpring);
                }
            } else if (linkIndex == 1) {
                // A locked single-player entry only shakes the lock object and plays the cross
                // pop.
                if (this.singleplayerLocked.activeInHierarchy) {
                    iTween.ShakePosition(this.singleplayerLocked, UnityEngine.Vector3.one * 0.5f, 0.5f);
                    MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);
                } else {
                    this.chapterSelect.startAsCoop = false;
                    MenuManager.menuManager.gameProgression.slots[GameManager.gameManager.currentGameProgression].coop = false;
                    base.PressLink(controller);
                }
            }
        } else {
            // Another controller can join only while no partner is stored; later join presses are
            // ignored.
            if (this.saveSlot.joinedPlayer == -1) {
                this.PlayerJoin(controller, false);
            }
        }
    }
    public override void PressBack(int controller) {
        // The circle pop plays on every back press, even one that changes nothing.
        MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Circle);
        if (controller == 0) {
            if (this.coopPopup.activeInHierarchy) {
                this.coopPopup.SetActive(false);
                return;
            }
            if (this.superMenu) {
                MenuManager.menuManager.ChangeMenu(this.superMenu, false);
            }
        } else if (this.saveSlot.joinedPlayer == controller) {
            this.PlayerUnjoin(controller);
        }
    }
}
