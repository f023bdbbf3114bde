/*
 * A MonoBehaviour whose Awake and private level-asset method have empty bodies.
 */
using UnityEngine;

public class XMLToPlayerPrefs : MonoBehaviour
{
    void Awake()
    {
    }

    private void XMLToPlayerPref(TextAsset levelAsset)
    {
    }
}
