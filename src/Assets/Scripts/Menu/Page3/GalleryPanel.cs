/*
 * Fills up to 16 gallery slots with the breeds of one star rank from `ShephardConfig.BreedList`,
 * hides the unused slots, and hides the tooltip when the panel closes.
 */
using UnityEngine;

public class GalleryPanel : MonoBehaviour, IRadioSwitch {
    public UIPanel myPanel;
    public GallerySheep[] sheeps = new GallerySheep[16];
    private int star;

    /// <summary>
    /// Selects the star list, reassigns the breeds, redraws every slot, then shifts the panel by
    /// its clip offset and zeroes that offset so the view returns to its start.
    /// </summary>
    public void SetPanel(int idx)
    {
        star = idx;
        OnEnable();
        for (int i = 0; i < sheeps.Length; i++)
        {
            sheeps[i].Refresh();
        }

        myPanel.cachedTransform.localPosition += new Vector3(myPanel.clipOffset.x, myPanel.clipOffset.y, 0f);
        myPanel.clipOffset = Vector2.zero;
    }

    private void OnEnable()
    {
        for (int i = 0; i < sheeps.Length; i++)
        {
            // A slot whose index is at or past the breed count is deactivated.
            if (ShephardConfig.BreedList[star].Count > i)
            {
                sheeps[i].SetBreed(ShephardConfig.BreedList[star][i]);
            }
            else
            {
                sheeps[i].gameObject.SetActive(false);
            }
        }
    }

    private void OnDisable()
    {
        UITooltip.Hide();
    }
}
