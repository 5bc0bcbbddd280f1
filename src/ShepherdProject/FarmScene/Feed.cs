/*
 * A feed on the farm that offers itself to the nearest eligible sheep when it lands, both at start
 * and one frame after the player releases it. It can also fade out and destroy itself. A static
 * property gives the feed bonus from the BD04 building's rank.
 */
using UnityEngine;
using System.Collections;
using ZallaDexLogin;

public class Feed : MBehaviour
{
    [HideInInspector] public int id;
    public string feedID;

    public static float GetBuildingBonus
    {
        get
        {
            for (int i = 0; i < GameServer.BuildList.Length; i++)
            {
                // The first BD04 found gives 0.015 per rank plus 0.015; for example, rank 2 gives
                // 0.045. With no BD04, the bonus is 0.
                if (GameServer.BuildList[i].type == "BD04")
                    return GameServer.BuildList[i].rank * 0.015f + 0.015f;
            }
            return 0f;
        }
    }

    void Start()
    {
        Land();
    }

    void OnPress(bool pressed)
    {
        if (!pressed)
            StartCoroutine(Landing());
    }

    IEnumerator Landing()
    {
        yield return null;
        Land();
    }

    // A hungry sheep close by that likes this feed comes to eat it
    void Land()
    {
        if (!collider.enabled)
            return;

        Sheep eater = null;
        // Squared distance on x and y only, so a sheep must be closer than 3 units. For example, a
        // sheep 2 right and 2 up has 8 and qualifies.
        float min = 9f;
        for (int i = 0; i < SaveData.instance.Sheeps.Count; i++)
        {
            Sheep sheep = SaveData.instance.Sheeps[i];
            // Skips dummies, statuses above 3 (Ghost and Max), sheep with hunger above 0.5 and
            // sheep whose collider is disabled.
            if (sheep == null || sheep.dummy || sheep.status > 3 || sheep.hunger > 0.5f || !sheep.collider.enabled)
                continue;
            float dx = sheep.transform.position.x - transform.position.x;
            float dy = sheep.transform.position.y - transform.position.y;
            float dist = dx * dx + dy * dy;
            if (dist >= 9f)
                continue;
            // A sheep with no favourite foods eats anything; otherwise matchFood decides. On equal
            // distance the earlier sheep is kept, because only a strictly smaller distance
            // replaces it.
            if (sheep.favefood == null || sheep.favefood.Length == 0 || sheep.matchFood(id))
            {
                if (dist < min)
                {
                    min = dist;
                    eater = sheep;
                }
            }
        }

        if (eater != null)
            eater.eat(this);
    }

    public void fadeOut(System.Action callback)
    {
        StartCoroutine(Fading(callback));
    }

    IEnumerator Fading(System.Action callback)
    {
        Draggable draggable = GetComponent<Draggable>();
        if (draggable != null)
            draggable.enabled = false;

        float timer = 0f;
        // Alpha falls linearly from 1 over about one second.
        while (timer < 1f)
        {
            timer += Time.deltaTime;
            if (draggable != null)
            {
                foreach (SpriteRenderer s in draggable.sprites)
                    s.color = new Color(s.color.r, s.color.g, s.color.b, 1f - timer);
            }
            yield return null;
        }

        // Unity destroys the object at the end of the frame, so it still exists while the callback
        // runs.
        Destroy(gameObject);
        if (callback != null)
            callback();
    }
}
