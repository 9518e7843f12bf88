/*
 * A menu built from tk2d 2D text links with a highlight bar. CreateMenuLink instantiates and
 * colours each link. SetActiveLink recolours a link and moves the bar beside the active one.
 * CheckDifferenceForLink ping-pong scrolls a label that is too wide for the bar and eases every
 * other label back to its start.
 */
using UnityEngine;

public class Menu2D : MenuObj {

    public GameObject highLightBar;
    public Color lockedColor;

    public override GameObject CreateMenuLink(MenuLink menuLink, Color color)
    {
        base.CreateMenuLink(menuLink, color);
        GameObject newLink = Instantiate(MenuManager.menuManager.text2DPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        newLink.GetComponent<tk2dTextMesh>().text = menuLink.name;
        newLink.GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.normal2D;
        // Locked links override the normal colour, and the change shows once Commit applies it to
        // the mesh.
        if (menuLink.locked)
        {
            newLink.GetComponent<tk2dTextMesh>().color = lockedColor;
        }
        newLink.GetComponent<tk2dTextMesh>().Commit();
        // Parenting to this object first gives the anchor's local position meaning here; the later
        // reparent to the anchor keeps the link's world position, as Unity's parent setter does.
        newLink.transform.parent = transform;
        newLink.transform.localPosition = menuLinksAnchor.localPosition;

        for (int j = 0; j < newLink.transform.childCount; j++)
        {
            // A z scale of 450 is the same resting depth that Menu3D gives to letters that are not
            // highlighted.
            newLink.transform.GetChild(j).localScale = new Vector3(GameManager.gameManager.text3DManager.normalScale.x, GameManager.gameManager.text3DManager.normalScale.y, 450f);
        }

        newLink.transform.parent = menuLinksAnchor.transform;
        menuLinks.Add(newLink);

        newLink.SetActive(true);
        return newLink;
        
    }



    public void CheckDifferenceForLink(GameObject link)
    {
        if (link != null)
        {
            // Text width is twice the x extent of the estimated bounds, so a positive difference
            // means the label overflows the bar.
            float difference = link.GetComponent<tk2dTextMesh>().GetEstimatedMeshBoundsForString(link.GetComponent<tk2dTextMesh>().text).extents.x * 2 - highLightBar.transform.localScale.x;

            if (difference > -0.3f)
            {
                // Example: a width of 6 and a bar of 4 give a difference of 2, so the label swings
                // between its place and x = -3 over clamp(1, 1.5, 3) = 1.5 seconds.
                LeanTween.moveLocalX(link, -difference - 1, Mathf.Clamp(difference / 2, 1.5f, 3f)).setLoopPingPong();
            }
        }


        for (int i = 0; i < menuLinks.Count; i++)
        {
            if (menuLinks[i] != link)
            {
                LeanTween.cancel(menuLinks[i].gameObject);
                // Only labels at or left of x 0.1, where a scroll sends them, are eased back to 0.
                if (menuLinks[i].transform.localPosition.x < 0.1f)
                {
                    LeanTween.moveLocalX(menuLinks[i].gameObject, 0, 0.2f).setEase(LeanTweenType.easeInOutQuad);
                }
            }

        }
    }

    public override void SetActiveLink(GameObject link, bool active, bool snap)
    {
        base.SetActiveLink(link, active, snap);

        if (active)
        {
            link.GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.highlight2D;
            link.GetComponent<tk2dTextMesh>().Commit();

            if (menuOrientation == MenuOrientation.VERTICAL)
            {
                if (snap)
                {
                    highLightBar.transform.localPosition = new Vector3(highLightBar.transform.localPosition.x, link.transform.localPosition.y + 0.875f, highLightBar.transform.localPosition.z);
                }
                else
                {
                    // setIgnoreTimeScale keeps the bar moving while Time.timeScale is 0.
                    LeanTween.moveLocal(highLightBar, new Vector3(highLightBar.transform.localPosition.x, link.transform.localPosition.y + 0.875f, highLightBar.transform.localPosition.z), 0.1f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutCubic);
                }
            }

            // The overflow is checked only on animated changes, so a snapped selection neither
            // starts a scroll nor resets the other labels.
            if (!snap)
                CheckDifferenceForLink(link);
        }
        else
        {
            link.GetComponent<tk2dTextMesh>().color = MenuManager.menuManager.normal2D;
            link.GetComponent<tk2dTextMesh>().Commit();
        }



    }

    public override void PressLink(int controller)
    {
        base.PressLink(controller);


    }

}
