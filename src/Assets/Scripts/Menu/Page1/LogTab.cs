/*
 * Waits one frame, then copies every entry of `FarmController.logs` into the text list.
 */
using UnityEngine;
using System.Collections;

public class LogTab : MonoBehaviour
{
    public UITextList textlist;

    // Use this for initialization
    IEnumerator Start()
    {
        yield return null;
        for (int i = 0; i < FarmController.logs.Count; i++)
        {
            textlist.Add(FarmController.logs[i]);
        }
    }
}
