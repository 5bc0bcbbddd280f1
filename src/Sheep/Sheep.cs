/*
 * Drives one sheep on the farm: a coroutine picks a random idle, sleep or short walk every few
 * seconds, and Update moves it toward its destination. Pressing the sheep lifts it. After a short
 * delay the sheep either starts a timed action (shearing, milking, comb or hand petting) or hands
 * itself to FarmController.Observe. Releasing it lets it eat a favoured feed nearby or resume
 * random behaviour. Harvest results come back from GameServer.petQuery callbacks that set the
 * cooldown times. The static members count sheep per zone against the barn limit and the fixed
 * ranch limit of 10, and throwing a sheep swaps its zone after a confirmation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ZallaDexLogin;
using SimpleJSON;
using TapjoyUnity;
using UnityEngine;
using Random = UnityEngine.Random;

public class Sheep : MBehaviour
{
    /// <summary>
    /// Cached barn capacity; -1 means not computed yet, so BarnLimit calls UpdateBarn on first read
    /// and again after ResetStatic.
    /// </summary>
    private static int barnLimit = -1;

    /// <summary>
    /// Static, so the one-second Inspect throttle is shared by every sheep: if one is inspected at
    /// time 10.0, any sheep pressed at 10.5 skips it.
    /// </summary>
    private static float observeTime;

    public Animator anim;
    public bool dummy;
    public Draggable draggable;
    private LogTime hungerTimer;
    private bool isDragged;
    public bool lookingRight;
    public GameObject mask;
    private SheepEmo emo;
    /// <summary>
    /// Filled by _matchFood as favourite foods are discovered, one slot per favefood entry.
    /// </summary>
    [HideInInspector] public int[] knownfood = new int[2];
    private bool picked;
    private bool feeding;
    private bool busy;
    private Feed food;
    private Vector3 destination;
    public float speed;

    [HideInInspector] public string sheepID;

    [HideInInspector] public string sheepName;

    [HideInInspector] public string breedName;

    [HideInInspector] public int gender;

    [HideInInspector] public int status;

    /// <summary>
    /// Starts at 1 after a meal and loses 0.01 per AddHunger call, clamped at 0; below 0.5 the
    /// sheep shows hunger and can eat when released.
    /// </summary>
    [HideInInspector] public float hunger;

    [HideInInspector] public int[] favefood;

    [HideInInspector] public float age;

    [HideInInspector] public int eaten;

    [HideInInspector] public float health;

    [HideInInspector] public float happiness;

    [HideInInspector] public int petted;

    /// <summary>
    /// Zone 0 is counted by RanchFull and zone 1 by BarnFull; ConfirmThrow swaps between them.
    /// </summary>
    [HideInInspector] public int zone;

    [HideInInspector] public DateTime feedtime = default(DateTime);

    [HideInInspector] public DateTime birthtime = default(DateTime);

    [HideInInspector] public DateTime milktime = default(DateTime);

    [HideInInspector] public DateTime wooltime = default(DateTime);

    private AiState state;

    /// <summary>
    /// Computed lazily, so BuildList must be loaded before the first read; if no "BD03" building
    /// exists the limit is 0 and Thrown does nothing.
    /// </summary>
    public static int BarnLimit
    {
        get
        {
            if (barnLimit < 0)
                UpdateBarn();
            return barnLimit;
        }
    }

    /// <summary>
    /// Counts zone 1 sheep in the save data on every read; for example, with a limit of 5 and five
    /// such sheep the barn is full.
    /// </summary>
    public static bool BarnFull
    {
        get
        {
            var n = 0;
            for (var i = 0; i < SaveData.instance.Sheeps.Count; i++)
            {
                var sheep = SaveData.instance.Sheeps[i];
                if (sheep.zone == 1)
                    n++;
            }

            return n >= BarnLimit;
        }
    }

    /// <summary>
    /// Counts zone 0 sheep in the save data against a fixed cap of 10.
    /// </summary>
    public static bool RanchFull
    {
        get
        {
            var n = 0;
            for (var i = 0; i < SaveData.instance.Sheeps.Count; i++)
            {
                var sheep = SaveData.instance.Sheeps[i];
                if (sheep.zone == 0)
                    n++;
            }

            return n >= 10;
        }
    }

    /// <summary>
    /// The first shear object is free whenever it is inactive; the second one counts only when
    /// "EXTRA_SHEAR" has an entry in ItemList, which lets two shearings run at once.
    /// </summary>
    private static bool ShearReady
    {
        get
        {
            if (!FarmController.instance.woolShear.activeSelf)
                return true;
            if (!FarmController.instance.woolShear2.activeSelf && GameServer.ItemList["EXTRA_SHEAR"] != null)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Same two-slot check as ShearReady, using the milk bottles and the "EXTRA_MILK" item.
    /// </summary>
    private static bool MilkReady
    {
        get
        {
            if (!FarmController.instance.milk.activeSelf)
                return true;
            if (!FarmController.instance.milk2.activeSelf && GameServer.ItemList["EXTRA_MILK"] != null)
                return true;
            return false;
        }
    }

    // Use this for initialization
    private void Start()
    {
        // A dummy starts fully fed, so it never shows hunger and OnPress never lets it eat.
        if (dummy)
            hunger = 1f;

        // The emotion bubble is created per sheep and parented at the sheep's origin so it follows
        // moves and flips.
        emo = Instantiate(SheepSpawner.SheepEmo).GetComponent<SheepEmo>();
        emo.transform.parent = transform;
        emo.transform.localPosition = Vector3.zero;

        // Status 3 shows the mask until Cure resets status to 1.
        if (status == 3)
            mask.SetActive(true);

        StartCoroutine(AiLoop());
        // The throw listener is attached half a second after Start rather than immediately.
        Invoke("RegisterThrow", 0.5f);
    }

    public void Cure()
    {
        status = 1;
        mask.SetActive(false);
    }

    /// <summary>
    /// Dummies and sheep with status above 3 never get the throw listener, so they cannot change
    /// zone.
    /// </summary>
    private void RegisterThrow()
    {
        if (dummy || status > 3)
            return;

        draggable.AddListener(Thrown);
    }

    // Update is called once per frame
    private void Update()
    {
        // A held sheep does not move on its own; the walk state is still set so it animates while
        // held.
        if (!picked)
        {
            if (state == AiState.walk)
            {
                // Moves at most speed * deltaTime per frame, and ClampMagnitude keeps it from
                // overshooting the destination.
                transform.position += Vector3.ClampMagnitude(destination - transform.position, speed * Time.deltaTime);

                // Arrival means within about 0.32 units (squared distance 0.1). Leaving the walk
                // state here stops the arrival branch from running again next frame.
                if ((destination - transform.position).sqrMagnitude < 0.1f)
                {
                    // Faces the food before eating; consume then starts the fade whose callback is
                    // finishedEating.
                    if (feeding)
                    {
                        if (transform.position.x > food.transform.position.x && lookingRight)
                            flip();
                        else if (transform.position.x < food.transform.position.x && !lookingRight) flip();
                        consume();
                    }
                    else
                    {
                        idle();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Runs for the sheep's lifetime and re-rolls every 2 to 4 seconds. While the sheep is held or
    /// walking to food it only waits, so it cannot interrupt those states.
    /// </summary>
    private IEnumerator AiLoop()
    {
        while (true)
        {
            if (!picked && !feeding)
                switch (Random.Range(0, 3))
                {
                    case 0:
                        idle();
                        break;
                    case 1:
                        sleep();
                        break;
                    case 2:
                        // Wander target lies within 2 units. CloseWalkable decides whether a
                        // walkable point exists near it, and if not the sheep just idles.
                        var ranPos = Random.insideUnitCircle * 2f;
                        var wander = new Vector3(ranPos.x, ranPos.y) + transform.position;
                        var w = TouchBackground.CloseWalkable(draggable, wander, 0.5f, 1);
                        if (w.canWalk)
                        {
                            destination = w.position;
                            walk();

                            // Flip direction
                            if (transform.position.x > destination.x && lookingRight)
                                flip();
                            else if (transform.position.x < destination.x && !lookingRight) flip();
                        }
                        else
                        {
                            idle();
                        }

                        break;
                }

            yield return new WaitForSeconds(Random.Range(2f, 4f));
        }
    }

    /// <summary>
    /// Runs 0.6 s after a press through Invoke. If the player dragged in the meantime, or any sheep
    /// was inspected less than a second ago, nothing happens.
    /// </summary>
    private void Inspect()
    {
        if (isDragged) return;
        if (Time.time - observeTime < 1f) return;
        observeTime = Time.time;
        // Actions need the sheep still held and status 0 or 1. Each started coroutine returns
        // early, so Observe runs only when no action was started.
        if (picked && status < 2)
        {
            // Shearing needs status 1, harvesting enabled, an expired wool time and a free shear.
            // A full warehouse blocks it only from tutorial stage 12 on.
            if (status == 1 && !SaveData.instance.noHarvest && wooltime <= GameServer.ServerTime && ShearReady)
                if (!Warehouse.isFull || SaveData.instance.tutorialStage < 12)
                {
                    StartCoroutine(Shearing());
                    return;
                }

            // Milking adds gender 0 and an expired milk time to the shearing conditions.
            if (status == 1 && !SaveData.instance.noHarvest && gender == 0 && milktime <= GameServer.ServerTime &&
                MilkReady)
                if (!Warehouse.isFull || SaveData.instance.tutorialStage < 12)
                {
                    StartCoroutine(Milking());
                    return;
                }

            // Half the time the comb is tried first, and only if the warehouse has room; otherwise
            // the hand is tried, then the comb as a fallback.
            if (Random.value > 0.5 && !FarmController.instance.petComb.activeSelf && !Warehouse.isFull)
            {
                StartCoroutine(CombPetting());
                return;
            }

            if (!FarmController.instance.petHand.activeSelf)
            {
                StartCoroutine(HandPetting());
                return;
            }

            if (!FarmController.instance.petComb.activeSelf)
            {
                StartCoroutine(CombPetting());
                return;
            }
        }

        // Reached by a quick release, a status of 2 or more, or when every tool is already in use.
        FarmController.instance.Observe(this);
    }

    /// <summary>
    /// The hand shows for 2.5 s. Only the first three pettings since the last meal add 0.05
    /// happiness and XP; later ones show boredom with no gain.
    /// </summary>
    private IEnumerator HandPetting()
    {
        busy = true;
        anim.speed = 1f;

        // With drag and collider off and busy set, the sheep can't be pressed again, and
        // OnPress(false) ignores releases until the coroutine ends.
        draggable.enabled = false;
        collider.enabled = false;
        petted++;
        if (petted <= 3)
            joy();
        else
            bored();
        switch (petted)
        {
            case 1:
                happiness += 0.05f;
                break;
            case 2:
                happiness += 0.05f;
                break;
            case 3:
                happiness += 0.05f;
                break;
        }

        FarmController.instance.petHand.transform.position = transform.position;
        FarmController.instance.petHand.SetActive(true);
        yield return new WaitForSeconds(2.5f);
        FarmController.instance.petHand.SetActive(false);

        busy = false;
        collider.enabled = true;
        draggable.enabled = true;
        // Releases the sheep into normal behaviour once busy is cleared, since any real release
        // during the action was ignored.
        OnPress(false);

        if (petted <= 3)
        {
            // XP is star / 2 + 1 with integer division, so a 5-star breed gives 3 and a 4-star
            // breed gives 3.
            var xp = ShephardConfig.SheepCfg[breedName]["star"].AsInt / 2 + 1;
            SaveData.earnXp(xp);
        }
    }

    /// <summary>
    /// Same flow as HandPetting, but uses the comb object and raises health instead of happiness.
    /// </summary>
    private IEnumerator CombPetting()
    {
        busy = true;
        anim.speed = 1f;

        draggable.enabled = false;
        collider.enabled = false;
        petted++;
        if (petted <= 3)
            joy();
        else
            bored();
        switch (petted)
        {
            case 1:
                health += 0.05f;
                break;
            case 2:
                health += 0.05f;
                break;
            case 3:
                health += 0.05f;
                break;
        }

        FarmController.instance.petComb.transform.position = transform.position;
        FarmController.instance.petComb.SetActive(true);
        yield return new WaitForSeconds(2.5f);
        FarmController.instance.petComb.SetActive(false);

        busy = false;
        collider.enabled = true;
        draggable.enabled = true;
        OnPress(false);

        if (petted <= 3)
        {
            var xp = ShephardConfig.SheepCfg[breedName]["star"].AsInt / 2 + 1;
            SaveData.earnXp(xp);
        }
    }

    /// <summary>
    /// Uses the first bottle if it is free, else the second, matching MilkReady. It sets a local
    /// two-hour cooldown before the server answers.
    /// </summary>
    private IEnumerator Milking()
    {
        busy = true;
        anim.speed = 1f;

        draggable.enabled = false;
        collider.enabled = false;
        milk();
        var bottle = FarmController.instance.milk2;
        if (!FarmController.instance.milk.activeSelf)
            bottle = FarmController.instance.milk;
        bottle.transform.position = transform.position;
        bottle.SetActive(true);

        yield return new WaitForSeconds(2f);
        milktime = GameServer.ServerTime.AddHours(2d);

        // Harvest kind 2 is used for milk and 1 for wool; OnMilk receives the reply.
        GameServer.petQuery(new PetQuery(PetAction.harvest, int.Parse(sheepID), 2), OnMilk);

        yield return new WaitForSeconds(0.45f);
        bottle.SetActive(false);

        busy = false;
        collider.enabled = true;
        draggable.enabled = true;
        OnPress(false);
    }

    /// <summary>
    /// On error it returns silently, so the local two-hour milktime stays. Otherwise the server's
    /// cooldown in seconds replaces it.
    /// </summary>
    private void OnMilk(string error, string message)
    {
        if (error != null)
            return;

        var milk = (JSONClass) JSON.Parse(message);

        var remain = milk["cooldown"].AsInt;
        milktime = GameServer.ServerTime.AddSeconds(remain);
        var count = milk["count"].AsInt;
        var name = (string) milk["item"];
        // The item popup appears only when the server reports at least one item; the earnXp(0)
        // call below runs either way.
        if (count > 0)
            TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("getItem", name),
                120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f), 3.8f),
                    new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)),
                0.7f,
                new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f), new Color(1f, 0.5f, 0.5f, 0f),
                    3f)));

        SaveData.earnXp(0);
    }

    /// <summary>
    /// Shows the shear for 2.5 s and spawns the breed's "nake" prefab at the same pose while hiding
    /// the sheep's sprites. It then sends the harvest and cross-fades back over about a second.
    /// </summary>
    private IEnumerator Shearing()
    {
        busy = true;
        anim.speed = 1f;

        draggable.enabled = false;
        collider.enabled = false;
        idle();

        var woolShear = FarmController.instance.woolShear2;
        if (!FarmController.instance.woolShear.activeSelf)
            woolShear = FarmController.instance.woolShear;
        woolShear.transform.position = transform.position;
        woolShear.SetActive(true);

        yield return new WaitForSeconds(2.5f);

        var nake = (GameObject) Instantiate(
            Resources.Load("Sheep/" + (string) ShephardConfig.SheepCfg[breedName]["nake"]));
        nake.transform.position = transform.position;
        nake.transform.rotation = transform.rotation;

        // Only alpha changes, so the sheep is hidden but keeps its colours for the fade back.
        foreach (var s in draggable.sprites)
            s.color = new Color(s.color.r, s.color.g, s.color.b, 0f);

        yield return new WaitForSeconds(1f);
        woolShear.SetActive(false);

        // Local cooldown until OnShear replaces it with the server's value.
        wooltime = GameServer.ServerTime.AddHours(2d);

        GameServer.petQuery(new PetQuery(PetAction.harvest, int.Parse(sheepID), 1), OnShear);

        yield return new WaitForSeconds(1f);

        var timer = 0f;
        var nD = nake.GetComponent<Draggable>();
        // Timer goes from 0 to about 1: the sheep's alpha rises with it while the naked copy's
        // alpha falls by the same amount, then the copy is destroyed.
        while (timer < 1)
        {
            timer += Time.deltaTime;

            foreach (var s in draggable.sprites)
                s.color = new Color(s.color.r, s.color.g, s.color.b, timer);

            foreach (var s in nD.sprites)
                s.color = new Color(s.color.r, s.color.g, s.color.b, 1f - timer);

            yield return null;
        }

        Destroy(nake);
        busy = false;
        collider.enabled = true;
        draggable.enabled = true;
        OnPress(false);

        // Finishing a shear during tutorial stage 9 advances the tutorial to stage 10.
        if (SaveData.instance.tutorialStage == 9)
        {
            SaveData.SetTutorialStage(10);
            ShepherdTutorial.instance.Load(10);
        }
    }

    /// <summary>
    /// Mirrors OnMilk for wool: on error the local two-hour wooltime stays.
    /// </summary>
    private void OnShear(string error, string message)
    {
        if (error != null)
            return;

        var shear = (JSONClass) JSON.Parse(message);

        var remain = shear["cooldown"].AsInt;
        wooltime = GameServer.ServerTime.AddSeconds(remain);
        var count = shear["count"].AsInt;
        var name = (string) shear["item"];
        if (count > 0)
            TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("getItem", name),
                120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f), 3.8f),
                    new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)),
                0.7f,
                new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f), new Color(1f, 0.5f, 0.5f, 0f),
                    3f)));

        SaveData.earnXp(0);
    }

    /// <summary>
    /// Marks the press as a drag so the pending Inspect call does nothing.
    /// </summary>
    private void OnDrag(Vector2 delta)
    {
        isDragged = true;
    }

    /// <summary>
    /// A press lifts the sheep with walk animation at 4x speed and schedules Inspect. A release is
    /// ignored while an action coroutine is busy.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            // Switch ignores a second call in the same frame, so the emotion set here wins over
            // the one walk() tries to set just after.
            emo.Switch(EmoState.none);
            isDragged = false;
            walk();
            picked = true;
            anim.speed = 4f;
            if (!dummy)
                Invoke("Inspect", 0.6f);
        }
        else
        {
            if (busy) return;

            picked = false;
            anim.speed = 1f;
            // Short-circuit order means scanFeed runs only for a non-dummy sheep with status 3 or
            // less and hunger at or below 0.5. If no food is eaten, the same random roll as AiLoop
            // follows.
            if (dummy || hunger > 0.5f || status > 3 || !scanFeed())
            {
                switch (Random.Range(0, 3))
                {
                    case 0:
                        idle();
                        break;
                    case 1:
                        sleep();
                        break;
                    case 2:
                        var ranPos = Random.insideUnitCircle * 2f;
                        var wander = new Vector3(ranPos.x, ranPos.y) + transform.position;
                        var w = TouchBackground.CloseWalkable(draggable, wander, 0.5f, 1);
                        if (w.canWalk)
                        {
                            destination = w.position;
                            walk();

                            // Flip direction
                            if (transform.position.x > destination.x && lookingRight)
                                flip();
                            else if (transform.position.x < destination.x && !lookingRight) flip();
                        }
                        else
                        {
                            idle();
                        }

                        break;
                }
            }
        }
    }

    /// <summary>
    /// Only the first feed collider within 1.5 units is checked. A sheep with no favourites eats
    /// anything, and a mismatch shows sadness and returns false.
    /// </summary>
    private bool scanFeed()
    {
        var overlaps = Physics.OverlapSphere(transform.position, 1.5f, SheepFunction.feedLayer);

        if (overlaps.Length == 0) return false;

        var thisFood = overlaps[0].GetComponent<Feed>();
        if (favefood.Length == 0 || _matchFood(thisFood.id))
        {
            emo.Switch(EmoState.happy);
            eat(thisFood);
            return true;
        }

        emo.Switch(EmoState.sad);
        return false;
    }

    /// <summary>
    /// Expects favefood to hold at least two entries. A match copies that favourite into the same
    /// knownfood slot.
    /// </summary>
    private bool _matchFood(int foodID)
    {
        if (favefood[0] == foodID)
        {
            knownfood[0] = favefood[0];
            return true;
        }

        if (favefood[1] == foodID)
        {
            knownfood[1] = favefood[1];
            return true;
        }

        return false;
    }

    /// <summary>
    /// Callers get false for status above 3 and a sad bubble on a mismatch.
    /// </summary>
    public bool matchFood(int foodID)
    {
        if (status > 3) return false;

        if (_matchFood(foodID))
            return true;

        emo.Switch(EmoState.sad);
        return false;
    }

    /// <summary>
    /// Locks both colliders so neither the sheep nor the feed can be picked during the meal. Update
    /// calls consume when it arrives.
    /// </summary>
    public void eat(Feed _food)
    {
        food = _food;

        feeding = true;
        collider.enabled = false;
        food.collider.enabled = false;

        // Stands beside the food on the side it comes from, offset 1.55 sideways and 0.675 up
        // times its scale. With scale 1, food at x 0 and the sheep at x 3, the target is (1.55,
        // 0.675).
        if (transform.position.x > food.transform.position.x)
            destination = food.transform.position + new Vector3(1.55f, 0.675f) * transform.localScale.x;
        else
            destination = food.transform.position + new Vector3(-1.55f, 0.675f) * transform.localScale.x;

        // Flip direction
        if (transform.position.x > destination.x && lookingRight)
            flip();
        else if (transform.position.x < destination.x && !lookingRight) flip();

        walk();
    }

    /// <summary>
    /// finishedEating runs as the callback when the food's fade ends.
    /// </summary>
    private void consume()
    {
        feed();
        food.fadeOut(finishedEating);
    }

    private void finishedEating()
    {
        feeding = false;
        collider.enabled = true;
        eaten++;
        // Eating resets the petting count, so the next three pettings give rewards again.
        petted = 0;
        hunger = 1f;
        // Config values are percentages plus the building bonus: a feed with happiness 20 adds 0.2
        // plus the bonus.
        happiness += ShephardConfig.FeedCfg[food.feedID]["happiness"].AsFloat * 0.01f + Feed.GetBuildingBonus;
        health += ShephardConfig.FeedCfg[food.feedID]["health"].AsFloat * 0.01f + Feed.GetBuildingBonus;
        feedtime = GameServer.ServerTime;
        idle();
        hungerUpdate();

        if (SaveData.instance.tutorialStage == 5)
        {
            SaveData.SetTutorialStage(6);
            ShepherdTutorial.instance.Load(6);
        }

        // Feeding XP is (star - 1) / 2 + 1 with integer division: 5 stars gives 3 and 4 stars
        // gives 2.
        var xp = (ShephardConfig.SheepCfg[breedName]["star"].AsInt - 1) / 2 + 1;
        SaveData.earnXp(xp);
    }

    /// <summary>
    /// Creates the hunger timer once per sheep. The interval is config hunger × 60 × 0.01, so a
    /// value of 50 gives 30.
    /// </summary>
    public void hungerUpdate()
    {
        if (hungerTimer == null)
        {
            var interval = ShephardConfig.SheepCfg[breedName]["hunger"].AsFloat * 60f * 0.01f;
            hungerTimer = new LogTime(interval, interval);
            hungerTimer.timeIncrement += AddHunger;
        }
    }

    /// <summary>
    /// Each timeIncrement lowers hunger by 0.01 and clamps it at 0.
    /// </summary>
    private void AddHunger(float totalTime)
    {
        hunger -= 0.01f;
        if (hunger < 0f)
            hunger = 0f;
    }

    /// <summary>
    /// Mirrors the sheep by turning it 180° about Y; lookingRight must stay in step with this
    /// rotation.
    /// </summary>
    private void flip()
    {
        lookingRight = !lookingRight;
        transform.eulerAngles += 180f * Vector3.up;
    }

    /// <summary>
    /// These state methods each set one animator bool and clear the others, so only one of walk,
    /// feed, sleep or joy is true at a time.
    /// </summary>
    private void idle()
    {
        if (hunger < 0.5 && status <= 3)
            emo.Switch(EmoState.hunger);
        else
            emo.Switch(EmoState.none);

        state = AiState.idle;
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", false);
    }

    private void walk()
    {
        if (feeding)
            emo.Switch(EmoState.happy);
        else if (hunger < 0.5 && status <= 3)
            emo.Switch(EmoState.hunger);
        else
            emo.Switch(EmoState.none);

        state = AiState.walk;
        anim.SetBool("walk", true);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", false);
    }

    private void feed()
    {
        emo.Switch(EmoState.happy);

        state = AiState.feed;
        anim.SetBool("walk", false);
        anim.SetBool("feed", true);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", false);
    }

    /// <summary>
    /// Dummies never sleep. Status 4 shows no emotion, and hunger takes precedence over the sleep
    /// bubble.
    /// </summary>
    private void sleep()
    {
        if (dummy)
        {
            idle();
            return;
        }

        if (status == 4)
            emo.Switch(EmoState.none);
        else if (hunger < 0.5f)
            emo.Switch(EmoState.hunger);
        else
            emo.Switch(EmoState.sleep);

        state = AiState.sleep;
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", true);
        anim.SetBool("joy", false);
    }

    private void joy()
    {
        emo.Switch(EmoState.happy);

        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", true);
    }

    private void bored()
    {
        emo.Switch(EmoState.sad);

        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", true);
    }

    private void milk()
    {
        emo.Switch(EmoState.none);

        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", true);
    }

    /// <summary>
    /// Detaches and releases the hunger timer before destroying the sheep, and removes its
    /// draggable from TouchBackground.
    /// </summary>
    public void GetSold()
    {
        if (hungerTimer != null)
        {
            hungerTimer.timeIncrement -= AddHunger;
            hungerTimer.release();
        }

        TouchBackground.RemoveNonStackable(draggable);
        Destroy(gameObject);
    }

    /// <summary>
    /// Throw request from the draggable: ignored for dummies, status above 3 or a zero barn limit.
    /// It shows a popup when the target zone is full, otherwise asks for confirmation.
    /// </summary>
    private void Thrown()
    {
        if (dummy || status > 3)
            return;
        if (BarnLimit == 0)
            return;


        // A ranch sheep (zone 0) moving to a full barn, or a barn sheep moving to a full ranch,
        // gets only the popup.
        if (zone == 0 && BarnFull)
        {
            TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("barnFull"),
                120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f), 3.8f),
                    new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)),
                0.7f,
                new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f), new Color(1f, 0.5f, 0.5f, 0f),
                    3f)));
        }
        else if (zone == 1 && RanchFull)
        {
            TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("ranchFull"),
                120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                new TextEffectPackage(new TextColorTween(new Color(1, 1, 1, 0), new Color(1, 0.2f, 0.2f), 3.8f),
                    new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0, 50), Vector3.zero, 3.8f)),
                0.7f,
                new TextEffectPackage(new TextColorTween(new Color(1, 0.2f, 0.2f), new Color(1f, 0.5f, 0.5f, 0f),
                    3f)));
        }
        else
        {
            ConfirmationWindow.Create(
                TextLocalization.Language.text(zone == 0 ? "toBarn" : "toRanch"),
                ConfirmThrow
            );
        }
    }

    /// <summary>
    /// The new zone decides the landing area: a random point within 4 units of one fixed spot for
    /// zone 1 or within 3 of another for zone 0. ClosestMovableNonStack then adjusts the point.
    /// </summary>
    private void ConfirmThrow(bool confirm)
    {
        if (!confirm)
            return;

        zone = 1 - zone; //swap zone

        var ranPos = Random.insideUnitCircle * 4f + new Vector2(-35.77f, -9.72f);
        if (zone == 0)
            ranPos = Random.insideUnitCircle * 3f + new Vector2(1.85f, -9.32f);
        var wander = TouchBackground.ClosestMovableNonStack(draggable,
            new Vector3(ranPos.x, ranPos.y, transform.position.z), 0.5f, 2, true);
        transform.position = new Vector3(wander.x, wander.y, transform.position.z);
        // Resets the sheep's behaviour at the new spot and then saves the changed zone.
        OnPress(false);

        SaveData.save();
    }

    /// <summary>
    /// Parks the sheep at y = -100 keeping z; BackFromGrave places it back in its zone's area.
    /// </summary>
    public void GoToHell()
    {
        transform.position = new Vector3(0, -100, transform.position.z);
    }

    public void BackFromGrave()
    {
        var ranPos = Random.insideUnitCircle * 4f + new Vector2(-35.77f, -9.72f);
        if (zone == 0)
            ranPos = Random.insideUnitCircle * 3f + new Vector2(1.85f, -9.32f);
        var wander = TouchBackground.ClosestMovableNonStack(draggable,
            new Vector3(ranPos.x, ranPos.y, transform.position.z), 0.5f, 2, true);
        transform.position = new Vector3(wander.x, wander.y, transform.position.z);
        OnPress(false);
    }

    /// <summary>
    /// Sums the rank of every "BD03" building: two of them at ranks 2 and 3 give a limit of 5.
    /// </summary>
    public static void UpdateBarn()
    {
        barnLimit = 0;
        for (var i = 0; i < GameServer.BuildList.Length; i++)
            if (GameServer.BuildList[i].type == "BD03")
                barnLimit += GameServer.BuildList[i].rank;
    }

    /// <summary>
    /// Restores the -1 sentinel so the next BarnLimit read recomputes from BuildList.
    /// </summary>
    public static void ResetStatic()
    {
        barnLimit = -1;
    }
}
