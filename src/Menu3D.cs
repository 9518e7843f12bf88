/*
 * A menu whose links are 3D letter text that pops forward in depth when highlighted. Each link
 * gets a Menu3DPop component. SetActiveLink picks a depth and colour and has that component
 * animate or snap to them. PressLink opens the menu paired with the active link.
 */
using UnityEngine;

public class Menu3D : MenuObj
{
    public float perspectivePoping = 530;

    public override GameObject CreateMenuLink(MenuLink menuLink, Color color)
    {
        base.CreateMenuLink(menuLink, color);
        GameObject newLink = GameManager.gameManager.text3DManager.SpawnText3D(menuLink.name, color, Vector3.zero, 0f, 0.8f, Text3DManager.Text3DAlign.Center);
        newLink.AddComponent<Menu3DPop>();
        newLink.transform.parent = transform;
        newLink.transform.localPosition = menuLinksAnchor.localPosition;
        newLink.transform.localEulerAngles = new Vector3(1, -2, 0);

        for (int j = 0; j < newLink.transform.childCount; j++)
        {
            // 450 is the resting depth that SetActiveLink returns inactive links to.
            newLink.transform.GetChild(j).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450f);
        }


        menuLinks.Add(newLink);

        newLink.SetActive(true);
        return newLink;
    }



    public override void PressLink(int controller)
    {
        base.PressLink(controller);
        // menuLinks and menuNames must share the same order, because the active link's index in
        // one list picks the entry in the other.
        MenuObj nextMenu = menuNames[menuLinks.IndexOf(activeLink)].link;

        // A null target leaves the current menu and the Cross button unchanged.
        if (nextMenu)
        {
            MenuManager.menuManager.StartPopButton(MenuManager.ButtonName.Cross);

            MenuManager.menuManager.ChangeMenu(nextMenu, false);
        }
    }



    public override void SetActiveLink(GameObject link, bool active, bool snap)
    {
        base.SetActiveLink(link, active, snap);
        if (snap)
        {
            // The highlighted depth is 900 with a perspective camera, otherwise perspectivePoping
            // (530 by default).
            if (active)
                link.GetComponent<Menu3DPop>().PopLettersSnap(cameraSetting == Camera3DSetting.PERSPECTIVE ? 900f : perspectivePoping, MenuManager.menuManager.highlight3D, active);
            else
                link.GetComponent<Menu3DPop>().PopLettersSnap(450, MenuManager.menuManager.normal3D, active);
        }
        else
        {
            if (active)
                link.GetComponent<Menu3DPop>().PopLetters(cameraSetting == Camera3DSetting.PERSPECTIVE ? 900f : perspectivePoping, MenuManager.menuManager.highlight3D, active);
            else
                link.GetComponent<Menu3DPop>().PopLetters(450, MenuManager.menuManager.normal3D, active);
        }
    }
}
