/*
 * Shows one emotion above a sheep: none, a sleep icon, or a bubble holding the happy, hunger, sad
 * or milk icon. Switch accepts at most one change per frame and skips repeats.
 */
using UnityEngine;

public class SheepEmo : MonoBehaviour
{
    public GameObject sleepSprite;
    public GameObject hungerSprite;
    public GameObject happySprite;
    public GameObject sadSprite;
    public GameObject milkSprite;
    public GameObject bubbleSprite;
    private EmoState state;

    private GameObject currentSprite;

    private int lastSwitch;

    public void Switch(EmoState newState)
    {
        // Only the first call in a frame counts: Sheep.OnPress sets none, then walk() calls Switch
        // again in that frame and is ignored.
        if (lastSwitch == Time.frameCount)
            return;
        lastSwitch = Time.frameCount;

        if (state == newState) return;
        state = newState;

        if (newState == EmoState.none)
        {
            bubbleSprite.SetActive(false);
            sleepSprite.SetActive(false);
        }
        else if (newState == EmoState.sleep)
        {
            bubbleSprite.SetActive(false);
            sleepSprite.SetActive(true);
            // Zeroing the world Y angle undoes the parent's 180° flip, so the sleep icon never
            // appears mirrored.
            var euler = sleepSprite.transform.eulerAngles;
            euler.y = 0;
            sleepSprite.transform.eulerAngles = euler;
        }
        else
        {
            // Hides the previous icon before showing the new one, so only one stays active.
            if (currentSprite != null)
                currentSprite.SetActive(false);
            sleepSprite.SetActive(false);
            bubbleSprite.SetActive(true);
            switch (newState)
            {
                case EmoState.happy:
                    currentSprite = happySprite;
                    break;
                case EmoState.hunger:
                    currentSprite = hungerSprite;
                    break;
                case EmoState.sad:
                    currentSprite = sadSprite;
                    break;
                case EmoState.milk:
                    currentSprite = milkSprite;
                    break;
            }

            currentSprite.SetActive(true);
        }
    }
}
