/*
 * Applies event decorations and the player's chosen farm items to the scene. Awake records the
 * default sprites of the p1 and p5 renderers. Start swaps them for event art when the localized
 * "evnt" text matches an event, then reapplies the saved choices with save set to false. With save
 * true, each Set method is a toggle: picking the item that is already saved restores the default
 * and stores an empty ID; otherwise it creates or shows the item and saves the ID to SaveData.
 * SetCharacter also sets the static CharSuffix.
 */
using UnityEngine;
using System.Collections.Generic;

public class SnowPlacer : MonoBehaviour {

    public static SnowPlacer instance;

    public SpriteRenderer[] p1 = new SpriteRenderer[0], p5 = new SpriteRenderer[0];

    public Sprite xmasTree, xmasBush;

    public Sprite[] trees;
    public GameObject sakura, firecracker;

    public GameObject oriFence;
    private GameObject tree, pot, ground, fence, statue, character;

    public UISprite feedbowlSprite;

    public GameObject LunaPortrait, AlexPortrait, EdwardPortrait, CharlottePortrait;
    public GameObject Alex, Edward, Charlotte;

    private Sprite origTree, origBush;

    public static string CharSuffix = string.Empty;

    /// <summary>
    /// This table maps a tree ID to its index in the trees array, so trees needs at least seven
    /// sprites.
    /// </summary>
    private Dictionary<string, int> treeDict = new Dictionary<string, int>() { { "TREE01", 0 }, { "TREE02", 1 }, { "TREE03", 2 }, { "TREE04", 3 }, { "TREE05", 4 }, { "TREE06", 5 }, { "TREE07", 6 } };

    void Awake() {
        instance = this;

        // Element 0 of each array provides the default sprite for the whole array, so p1 and p5
        // must each have at least one renderer assigned.
        origTree = p1[0].sprite;
        origBush = p5[0].sprite;
    }

    // Use this for initialization
    void Start() {
        if(TextLocalization.Language.text("evnt") == "xmas") {

            for(int i = 0; i < p1.Length; i++) {
                p1[i].sprite = xmasTree;
            }

            for(int i = 0; i < p5.Length; i++) {
                p5[i].sprite = xmasBush;
            }
            // Replacing the recorded defaults means that switching a tree or ground off later
            // returns to the event sprites, not the Awake sprites.
            origTree = xmasTree;
            origBush = xmasBush;

            Instantiate(Resources.Load("snow"));
        } else if(TextLocalization.Language.text("evnt") == "cny") {
            firecracker.SetActive(true);

            feedbowlSprite.spriteName = "food box";
        }

        // Passing save as false reapplies the stored choices without the toggle-off check and
        // without saving again.
        if(SaveData.instance.activePot != string.Empty) {
            SetPot(SaveData.instance.activePot, false);
        }

        if(SaveData.instance.activeTree != string.Empty) {
            SetTree(SaveData.instance.activeTree, false);
        }

        if(SaveData.instance.activeFence != string.Empty) {
            SetFence(SaveData.instance.activeFence, false);
        }

        if(SaveData.instance.activeGround != string.Empty) {
            SetGround(SaveData.instance.activeGround, false);
        }

        if(SaveData.instance.activeStatue != string.Empty) {
            SetStatue(SaveData.instance.activeStatue, false);
        }

        if(SaveData.instance.activeCharacter != string.Empty) {
            SetCharacter(SaveData.instance.activeCharacter, false);
        }
    }

    public void SetTree(string treeID, bool save = true) {
        // Choosing the tree that is already saved switches it off: the default sprite is restored
        // and an empty ID is stored.
        if(save && treeID == SaveData.instance.activeTree) {
            for(int i = 0; i < p1.Length; i++) {
                p1[i].sprite = origTree;
            }

            treeID = string.Empty;
        } else {
            for(int i = 0; i < p1.Length; i++) {
                // An ID missing from treeDict throws KeyNotFoundException. For example, "TREE03"
                // selects trees[2].
                p1[i].sprite = trees[treeDict[treeID]];
            }
        }

        // The sakura object is shown only while TREE05 is active, including after TREE05 is
        // switched off and then chosen again.
        sakura.SetActive(treeID == "TREE05");
        
        if(save) {
            SaveData.instance.activeTree = treeID;
            SaveData.save();
        }
    }

    public void SetPot(string potID, bool save = true) {
        // The previous pot is destroyed first, so switching the pot off leaves no pot in the
        // scene.
        if(pot != null) {
            Destroy(pot);
        }

        if(save && potID == SaveData.instance.activePot) {
            potID = string.Empty;
        } else {
            // The ID is used directly as a Resources path, and the loaded prefab is instantiated.
            pot = (GameObject)Instantiate(Resources.Load(potID));
        }

        if(save) {
            SaveData.instance.activePot = potID;
            SaveData.save();
        }
    }

    public void SetFence(string fenceID, bool save = true) {
        if(fence != null) {
            Destroy(fence);
        }

        if(save && fenceID == SaveData.instance.activeFence) {
            fenceID = string.Empty;
        } else {
            fence = (GameObject)Instantiate(Resources.Load(fenceID));
        }

        // The original fence is hidden only while FENCE02 is active. Any other fence, or no fence,
        // shows it.
        oriFence.SetActive(fenceID != "FENCE02");

        if(save) {
            SaveData.instance.activeFence = fenceID;
            SaveData.save();
        }
    }

    public void SetStatue(string statueID, bool save = true) {

        if(statue != null) {
            Destroy(statue);
        }

        if(save && statueID == SaveData.instance.activeStatue) {
            statueID = string.Empty;
        } else {
            statue = (GameObject)Instantiate(Resources.Load(statueID));
        }

        if(save) {
            SaveData.instance.activeStatue = statueID;
            SaveData.save();
        }
    }

    public void SetGround(string groundID, bool save = true) {

        if(ground != null) {
            Destroy(ground);
        }

        if(save && groundID == SaveData.instance.activeGround) {
            groundID = string.Empty;
        } else {
            ground = (GameObject)Instantiate(Resources.Load(groundID));
        }

        // GROUND01 forces the xmasBush sprite on every p5 renderer. Any other ground, including
        // none, restores the recorded default bush.
        if(groundID == "GROUND01") {
            for(int i = 0; i < p5.Length; i++) {
                p5[i].sprite = xmasBush;
            }
        } else {
            for(int i = 0; i < p5.Length; i++) {
                p5[i].sprite = origBush;
            }
        }

        if(save) {
            SaveData.instance.activeGround = groundID;
            SaveData.save();
        }
    }

    public void SetCharacter(string characterID, bool save = true) {
        // Characters are objects already in the scene that are switched on and off, not instances
        // that are created and destroyed.
        if(character != null) {
            character.SetActive(false);
        }

        if(save && characterID == SaveData.instance.activeCharacter) {
            characterID = string.Empty;

            CharSuffix = string.Empty;
        } else {
            if(characterID == "CHAR_ALEX") {
                character = Alex;

                CharSuffix = "-A";
            } else if(characterID == "CHAR_ED") {
                character = Edward;

                CharSuffix = "-B";
            } else if(characterID == "CHAR_CH") {
                character = Charlotte;

                CharSuffix = "-C";
            }

            // An ID other than the three listed leaves character unchanged, so this line
            // reactivates the previous character, or throws if none has been set yet.
            character.SetActive(true);
        }

        // Exactly one portrait is shown: Luna when no character is chosen, otherwise the portrait
        // matching the ID.
        LunaPortrait.SetActive(characterID == string.Empty);
        AlexPortrait.SetActive(characterID == "CHAR_ALEX");
        EdwardPortrait.SetActive(characterID == "CHAR_ED");
        CharlottePortrait.SetActive(characterID == "CHAR_CH");

        if(save) {
            SaveData.instance.activeCharacter = characterID;
            SaveData.save();
        }
    }
}
