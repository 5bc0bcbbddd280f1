/*
 * Drives one sheep in the pen. A coroutine started in Start picks a random nearby point every two
 * to four seconds, and Update steps the sheep toward it until it arrives and goes idle. Pressing
 * the sheep sets picked, which stops both the movement and new decisions, and releasing it picks a
 * fresh wander target. Each state method sets the four animator bools so that at most one is true,
 * and most also change the emote bubble that Start creates, which those calls need.
 */
using UnityEngine;
using System.Collections;
using System;

public class Servant : MBehaviour {

    #region Enums
    enum AiState {
        idle,
        walk,
        feed,
        sleep
    }
    #endregion

    #region Class variables
    public Animator anim;
    public bool lookingRight;
    public float speed;
    AiState state;
    Vector3 destination;
    bool picked;
    /// <summary>
    /// Starts true and nothing here clears it, so Start sets hunger to 1 and sleep falls back to
    /// idle.
    /// </summary>
    bool dummy = true;
    bool feeding;
    Feed food;
    public Draggable draggable;
    public GameObject mask;
    bool busy;
    bool isDragged;
    /// <summary>
    /// The value -1 lets the first AiLoop pass decide at once. After that, idle pushes it idleTime
    /// seconds past the current time.
    /// </summary>
    float idleTimer = -1;
    public float idleTime;
    #endregion

    #region Class variables synced with save
    [HideInInspector]
    public string sheepID;
    [HideInInspector]
    public string sheepName;
    [HideInInspector]
    public string breedName;
    [HideInInspector]
    public int gender;
    [HideInInspector]
    public int status;
    [HideInInspector]
    public float hunger;
    [HideInInspector]
    public int[] favefood;
    [HideInInspector]
    public int[] knownfood = new int[2];
    [HideInInspector]
    public float age;
    [HideInInspector]
    public int eaten;
    [HideInInspector]
    public float health;
    [HideInInspector]
    public float happiness;
    [HideInInspector]
    public DateTime feedtime = new DateTime();
    [HideInInspector]
    public DateTime birthtime = new DateTime();
    [HideInInspector]
    public int petted;
    [HideInInspector]
    public DateTime milktime = new DateTime();
    [HideInInspector]
    public DateTime wooltime = new DateTime();
    [HideInInspector]
    public int zone;
    #endregion

    #region Status registering
    static float observeTime = 0;
    LogTime hungerTimer;
    #endregion

    SheepEmo emo;

    void Start () {
        if(dummy) {
            hunger = 1;
        }

        // The emote is parented to the sheep so it follows and flips with it, and it sits 1.5
        // units above the pivot.
        emo = (Instantiate(SheepSpawner.SheepEmo) as GameObject).GetComponent<SheepEmo>();
        emo.transform.parent = transform;
        emo.transform.localPosition = Vector3.up*1.5f;
        
        // Status 3 shows the mask, and Cure clears it by setting status back to 1.
        if(status == 3)
            mask.SetActive(true);

        StartCoroutine(AiLoop());
        
    }

    public void Cure() {
        status = 1;
        mask.SetActive(false);
    }

    void RegisterThrow() {
        if(dummy || status > 3)
            return;
        
    }

    void Update () {
        if(!picked && state == AiState.walk) {
            // Moves at most speed * deltaTime per frame, so the sheep never overshoots. For
            // example, speed 2 at 60 fps covers about 0.033 units per frame.
            transform.position += Vector3.ClampMagnitude( destination - transform.position, speed * Time.deltaTime);
            // A squared distance under 0.1 means within about 0.32 units, which counts as arrived.
            // idle then also turns off the walk animation.
            if((destination - transform.position).sqrMagnitude < 0.1f) {
                idle();
            }
        }
    }

    IEnumerator AiLoop() {
        while(true) {
            // A held or feeding sheep is left alone, and a sheep that just went idle waits until
            // idleTimer passes.
            if(!picked && !feeding && Time.time >= idleTimer){
                // Integer Random.Range excludes its upper bound, so this always yields 2 and the
                // wander case runs.
                switch(UnityEngine.Random.Range(2, 3)){
                    case 0:
                        idle();
                        break;
                    case 1:
                        sleep();
                        break;
                    case 2:
                        // The candidate point lies within two units of the sheep in the XY plane.
                        Vector2 ranPos = UnityEngine.Random.insideUnitCircle*2;
                        Vector3 wander = new Vector3(ranPos.x, ranPos.y, 0) + transform.position;

                        Walkable w = TouchBackground.CloseWalkable(draggable, wander, 0.5f, 1);
                        // When no walkable spot is found, the sheep idles, which also starts the
                        // idle wait.
                        if(w.canWalk) {
                            destination = w.position;
                            walk();
                            // The sheep turns only when its facing disagrees with the side the
                            // destination is on, so one flip is enough.
                            if(transform.position.x > destination.x && lookingRight)
                                flip();
                            else if(transform.position.x < destination.x && !lookingRight)
                                flip();

                        }else {
                            idle();
                        }
                        break;
                    default:
                        break;
                }
                
            }
            
            // Decisions come every two to four seconds, and a walk that is still going can be
            // replaced by a new target.
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 4f));
        }
    }

    void OnDrag(Vector2 delta) {
        isDragged = true;
    }

    void OnPress(bool pressed) {
        if(pressed) {
            // The bubble is cleared and walk is set so the held sheep shows the walk animation.
            // Because picked is true, Update does not move it.
            emo.Switch(EmoState.none);
            isDragged = false;
            walk();
            picked = true;
            // The walk animation runs at four times normal speed while the sheep is held.
            anim.speed = 4;
        }else {
            // An early return leaves picked true and the fast animation on, so the sheep stays
            // frozen until a later release.
            if(busy)
                return;

            picked = false;
            anim.speed = 1;
            // This repeats the decision logic of AiLoop, so the released sheep sets off at once
            // instead of waiting for the next loop pass.
            switch(UnityEngine.Random.Range(2, 3)){
                case 0:
                    idle();
                    break;
                case 1:
                    sleep();
                    break;
                case 2:
                    Vector2 ranPos = UnityEngine.Random.insideUnitCircle*2;
                    Vector3 wander = new Vector3(ranPos.x, ranPos.y, 0) + transform.position;

                    Walkable w = TouchBackground.CloseWalkable(draggable, wander, 0.5f, 1);
                    if(w.canWalk) {
                        destination = w.position;
                        walk();
                        if(transform.position.x > destination.x && lookingRight)
                            flip();
                        else if(transform.position.x < destination.x && !lookingRight)
                            flip();

                    }else {
                        idle();
                    }
                    break;
                default:
                    break;
            }
        }
    }



    void flip() {
        lookingRight = !lookingRight;
        // Rotating 180 degrees around Y mirrors the sprite and its child emote, and lookingRight
        // tracks which way it faces.
        transform.eulerAngles += 180*Vector3.up;
    }

    void idle() {
        state = AiState.idle;
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", false);
        idleTimer = Time.time + idleTime;
    }

    void walk() {
        emo.Switch(EmoState.none);
        state = AiState.walk;
        anim.SetBool("walk", true);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", false);
    }

    void feed() {
        emo.Switch(EmoState.happy);
        state = AiState.feed;
        anim.SetBool("walk", false);
        anim.SetBool("feed", true);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", false);
    }

    void sleep() {
        if(dummy) {
            idle();
            return;
        }

        state = AiState.sleep;
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", true);
        anim.SetBool("joy", false);
    }

    /// <summary>
    /// state is left as it was, so a walking sheep keeps moving in Update while this animation
    /// plays.
    /// </summary>
    void joy() {
        emo.Switch(EmoState.happy);
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", true);
    }

    void bored() {
        emo.Switch(EmoState.sad);
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", true);
    }

    void milk() {
        emo.Switch(EmoState.none);
        anim.SetBool("walk", false);
        anim.SetBool("feed", false);
        anim.SetBool("sleep", false);
        anim.SetBool("joy", true);
    }
    




    void Thrown() {
        
    }
}
