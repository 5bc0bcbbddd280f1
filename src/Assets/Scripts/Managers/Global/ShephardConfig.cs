/*
 * Loads the sheep and feed JSON configs from Resources the first time any static accessor is read,
 * using a lazily created singleton object that persists across scene loads. Every static accessor
 * goes through instance, so that first read triggers the loading. During loading, each sheep key
 * is also filed into one of five breed lists according to its "star" value.
 */
using UnityEngine;
using SimpleJSON;
using System.Collections.Generic;

public class ShephardConfig : MonoBehaviour {

    private static bool _instantiated = false;

    private JSONClass _sheepCfg;
    private JSONClass _feedCfg;

    /// <summary>
    /// The five lists are indexed by star minus one, so every sheep entry needs a star value from 1
    /// to 5. Any other value throws during Init.
    /// </summary>
    private List<string>[] _breedList = { new List<string>(), new List<string>(), new List<string>(), new List<string>(), new List<string>() };

    //singleton
    private static ShephardConfig _instance = null;
    public static ShephardConfig instance {
        get {
            // The flag is set before Init runs, so only the first read creates the object and
            // loads the configs.
            if(!_instantiated) {
                _instantiated = true;
                GameObject go = new GameObject();
                _instance = go.AddComponent<ShephardConfig>();
                go.name = "Shepard Config";

                _instance.Init();

                DontDestroyOnLoad(go);
            }

            return _instance;
        }
    }

    public static JSONClass SheepCfg {
        get { return instance._sheepCfg; }
    }

    public static JSONClass FeedCfg {
        get { return instance._feedCfg; }
    }

    public static List<string>[] BreedList {
        get { return instance._breedList; }
    }

    void Init() {
        _sheepCfg = (JSONClass)JSONNode.Parse(((TextAsset)Resources.Load("Config/sheepCfg")).text);
        _feedCfg = (JSONClass)JSONNode.Parse(((TextAsset)Resources.Load("Config/feedCfg")).text);

        for(int i = 0; i < _sheepCfg.Count; i++) {
            // For example, an entry with "star" 3 has its key added to _breedList[2].
            _breedList[_sheepCfg[i]["star"].AsInt - 1].Add(_sheepCfg.getKeyAt(i));
        }
    }

}
