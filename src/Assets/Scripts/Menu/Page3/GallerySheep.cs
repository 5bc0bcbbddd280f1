/*
 * Draws one gallery slot for one breed: white if the breed has an entry in
 * `GameServer.GalleryList`, black otherwise. An unlocked slot shows a tooltip with the sold count.
 * `Update` shows the sprite only while the slot lies fully inside the parent panel's clip region.
 */
using UnityEngine;
using ZallaDexLogin;

public class GallerySheep : MBehaviour {
    SheepSprite sheep;
    UIPanel panel;
    UISprite mySprite;
    bool isVisible;
    string breed;
    bool inited;
    bool unlocked;

    public void SetBreed(string breedName)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        breed = breedName;
    }

    private void OnEnable()
    {
        // The components are looked up once on the first enable and kept for later enables.
        if (!inited)
        {
            mySprite = GetComponent<UISprite>();
            sheep = GetComponent<SheepSprite>();
            panel = transform.parent.GetComponent<UIPanel>();
            inited = true;
        }
        if (breed != null)
        {
            sheep.Toggle(isVisible, true);
            // The breed is drawn 0.2 seconds after enabling, via `ShowSheep`, while the current
            // visibility flag is applied right away.
            Invoke("ShowSheep", 0.2f);
        }
    }

    private void ShowSheep()
    {
        // A breed counts as unlocked only when `GameServer.GalleryList` has a non-null entry for
        // it.
        unlocked = GameServer.GalleryList[breed] != null;
        if (unlocked)
        {
            sheep.TurnWhite();
        }
        sheep.Show(breed, true);
        if (!unlocked)
        {
            sheep.TurnBlack();
        }
        sheep.Toggle(isVisible, true);
    }

    /// <summary>
    /// Redraws at once with the same steps as `ShowSheep`. It does nothing until `SetBreed` has
    /// given this slot a breed.
    /// </summary>
    public void Refresh()
    {
        if (breed != null)
        {
            unlocked = GameServer.GalleryList[breed] != null;
            if (unlocked)
            {
                sheep.TurnWhite();
            }
            sheep.Show(breed, true);
            if (!unlocked)
            {
                sheep.TurnBlack();
            }
            sheep.Toggle(isVisible, true);
        }
    }


    void OnPress(bool pressed)
    {        
        // Locked breeds show no tooltip. Unlocked ones show the localized name and the "sold" text
        // followed by the entry's integer value.
        if (pressed && unlocked)
        {
            UITooltip.ShowText(TextLocalization.Language.text(breed) + "\n" + TextLocalization.Language.text("sold") + GameServer.GalleryList[breed].AsInt);
        }
    }

    private void Update()
    {
        // The clip region holds centre x, y and width, height in z, w. The slot counts as visible
        // only when its box of 0.48 times the sprite size on each side fits inside. For a centre 0
        // and width 400, a slot at x 150 with width 100 reaches 198 and is visible.
        Vector4 v = panel.finalClipRegion;
        Vector3 localPos = transform.localPosition;
        Vector2 size = mySprite.localSize * 0.48f;
        if (localPos.x + size.x <= v.x + v.z * 0.5f && localPos.x - size.x >= v.x - v.z * 0.5f &&
            localPos.y + size.y <= v.y + v.w * 0.5f && localPos.y - size.y >= v.y - v.w * 0.5f)
        {
            // The sprite is toggled only when visibility changes, not every frame.
            if (!isVisible)
            {
                isVisible = true;
                sheep.Toggle(true, false);
            }
        }
        else
        {
            if (isVisible)
            {
                isVisible = false;
                sheep.Toggle(false, false);
            }
        }
    }
}
